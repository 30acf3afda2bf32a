/*
 * Menu that shows the current scene's player level, XP and attributes, and spends unspent points.
 * Choosing the dexterity, strength, vitality or defense entry with A calls AddPoint for that stat
 * on the player reached through the SceneManager singleton. It then rebuilds every entry's text
 * from the stats. The level, XP and points entries have no handlers, so they only display values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using ZomLib;
using ZomLib.Stats;
using ZomLib.Screens;
using ZomLib.Input;
using Core;

namespace ZomLib.Screens
{
    public class PlayerStatScreen : MenuScreen
    {
        private MenuEntry level;
        private MenuEntry xp;
        private MenuEntry dex;
        private MenuEntry str;
        private MenuEntry vit;
        private MenuEntry def;
        private MenuEntry pts;

        public PlayerStatScreen()
            : base("Player Stats")
        {
            level = new MenuEntry(string.Empty);
            xp = new MenuEntry(string.Empty);
            dex = new MenuEntry(string.Empty);
            str = new MenuEntry(string.Empty);
            vit = new MenuEntry(string.Empty);
            def = new MenuEntry(string.Empty);
            pts = new MenuEntry(string.Empty);

            dex.SelectedWithA += DexteritySelected;
            str.SelectedWithA += StrengthSelected;
            vit.SelectedWithA += VitalitySelected;
            def.SelectedWithA += DefenseSelected;

            MenuEntries.Add(level);
            MenuEntries.Add(xp);
            MenuEntries.Add(dex);
            MenuEntries.Add(str);
            MenuEntries.Add(vit);
            MenuEntries.Add(def);
            MenuEntries.Add(pts);

            // The labels are filled during construction, so a current scene with a player must
            // already exist when this screen is created.
            Update();
        }

        /// <summary>
        /// Rewrites all seven labels from the current stats, so the text stays correct after any
        /// stat change and not only the one just chosen.
        /// </summary>
        protected void Update()
        {
            Player p = Singleton<SceneManager>.Instance.CurrentScene.Player;
            PlayerStats stats = p.Stats;
            level.Text = "Level: " + stats.CurrentLevel;
            xp.Text = "XP: " + stats.CurrentXP + " / " + stats.NextLevelXP;
            dex.Text = "Dexterity: " + stats.Dexterity;
            str.Text = "Strength: " + stats.Strength;
            vit.Text = "Vitality: " + stats.Vitality;
            def.Text = "Defense: " + stats.Defense;
            pts.Text = "Points available: " + stats.UnspentPoints;
        }

        protected void DexteritySelected(object sender, PlayerIndexEventArgs e)
        {
            // The labels are refreshed right after the point is added so the new attribute value
            // and remaining points show at once.
            Singleton<SceneManager>.Instance.CurrentScene.Player.Stats.AddPoint(StatType.Dexterity);
            Update();
        }

        protected void StrengthSelected(object sender, PlayerIndexEventArgs e)
        {
            Singleton<SceneManager>.Instance.CurrentScene.Player.Stats.AddPoint(StatType.Strength);
            Update();
        }

        protected void VitalitySelected(object sender, PlayerIndexEventArgs e)
        {
            Singleton<SceneManager>.Instance.CurrentScene.Player.Stats.AddPoint(StatType.Vitality);
            Update();
        }

        protected void DefenseSelected(object sender, PlayerIndexEventArgs e)
        {
            Singleton<SceneManager>.Instance.CurrentScene.Player.Stats.AddPoint(StatType.Defense);
            Update();
        }
    }
}
