/*
 * Draws health bars in world space above visible monsters, using a fixed pool of 100 bars created
 * in LoadContent. Each Update walks the scene's visible dynamic physics objects and hands pool
 * bars, in order, to the monsters it finds. It sizes and places each bar from the monster's radius
 * and hides the rest of the pool. Draw renders only the visible bars. LoadContent must run before
 * Update, because Update indexes into the pool.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using HUD;
using Core;

namespace ZomLib.HUD
{
    public class HealthBarDisplay : HUDComponent
    {

        protected static int MAX_HEALTH_BARS = 100;
        protected static Color BG_COLOR = Color.DarkRed;
        protected static Color FG_COLOR = Color.DarkGreen;

        /// <summary>
        /// Filled once by LoadContent; it must hold MAX_HEALTH_BARS entries, because Update and
        /// Draw index it up to that constant.
        /// </summary>
        protected List<HUDFilledBar> healthBars;

        public HealthBarDisplay(HUDManager hudManager) :
            base(hudManager, new Vector2(5f), true)
        {
            healthBars = new List<HUDFilledBar>();
            DrawInWorld = true;
        }

        public override void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            for (int i = 0; i < MAX_HEALTH_BARS; i++)
            {
                HUDFilledBar newBar = new HUDFilledBar(Vector2.Zero);
                newBar.BackgroundColor = BG_COLOR;
                newBar.ForegroundColor = FG_COLOR;
                newBar.Visible = false;
                healthBars.Add(newBar);
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            System.Collections.ObjectModel.ReadOnlyCollection<PhysicsObject> list = Singleton<SceneManager>.Instance.CurrentScene.VisibleDynamicPhysicsObjects;
            int j = 0;

            // Set up healthbars where there are monsters
            for (int i = 0; i < list.Count; i++)
            {
                if (i < list.Count && list[i] is Monsters.Monster)
                {
                    Monsters.Monster m = (Monsters.Monster)list[i];
                    healthBars[j].Visible = true;
                    // Fraction of health left; 30 of 120 gives 0.25.
                    healthBars[j].Percentage = (float)m.Health / (float)m.MaxHealth;
                    // Bar size grows with the monster's radius and is scaled by
                    // Units.MetersPerPixel.
                    healthBars[j].SetSize(new Vector2(75f, 7.5f) * m.SizeRadius * Units.MetersPerPixel);
                    // Centres the bar horizontally on the body and offsets it along Y by the
                    // radius plus 0.3, clear of the monster.
                    healthBars[j].SetPosition(
                        m.Fixture.Body.Position + new Vector2(-healthBars[j].Size.X / 2f, m.SizeRadius + 0.3f));

                    j++;
                }
                // Monsters past the hundredth get no bar.
                if (j >= MAX_HEALTH_BARS)
                {
                    break;
                }
            }

            // Disable the others
            for (int i = j; i < MAX_HEALTH_BARS; i++)
            {
                // Hides bars still left visible from last frame's monsters.
                healthBars[i].Visible = false;
            }
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);

            for (int i = 0; i < MAX_HEALTH_BARS; i++)
            {
                if (healthBars[i].Visible)
                {
                    healthBars[i].Draw(gameTime, spriteBatch);
                }
            }
        }
    }
}
