/*
 * Runs the tutorial step that gives the player a shotgun and then ammo, moving through phases
 * tracked by boolean flags. OnEnter plays an intro line. When it finishes, the shotgun chest
 * spawns and a reminder is scheduled. Update polls the player every frame: a shotgun as primary
 * weapon triggers the ammo phase, and ammo above zero afterwards ends the step. Each later action
 * is chained through talking-head completion callbacks or timers, and the last one switches the
 * script to StateLearnItemCompare.
 */
namespace ZomLib.Level.Scripts.Tutorial
{
    using Core;
    using GameStateManagement;
    using Microsoft.Xna.Framework;
    using ZomLib.HUD;
    using ZomLib.Input;
    using ZomLib.Level.Props;
    using ZomLib.Stats;

    public class StateWaitForShotgun : ScriptState
    {
        protected Container shotgunChest;
        protected Container ammoChest;
        protected Vector2 centerOfRoom;

        /// <summary>
        /// Phase flags. Update only acts once introComplete is set, and setting gotShotgun or
        /// gotAmmo stops the same transition from firing again on later frames. The spawned flags
        /// record which chest fields are non-null.
        /// </summary>
        protected bool introComplete;
        protected bool gotShotgun;
        protected bool gotAmmo;
        protected bool spawnedShotgun;
        protected bool spawnedAmmo;
        public StateWaitForShotgun(LevelScript script)
            : base(script)
        {
            
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // The weapon is matched by exact BaseName, which must equal the TreasureClass string
            // put in the shotgun chest. Requiring introComplete keeps this from firing before the
            // chest exists.
            if (this.introComplete && !this.gotShotgun && this.script.Player.PrimaryWeapon != null &&
                this.script.Player.PrimaryWeapon.BaseName.Equals("Low-Quality Shotgun"))
            {
                this.OnGetShotgun();
            }

            // This is checked only after the shotgun phase, so ammo picked up earlier does not
            // skip the shotgun step. Any primary ammo count above zero counts as done.
            if (this.gotShotgun && !this.gotAmmo && this.script.Player.Stats.GetAmmo(AmmoTypeEnum.Primary) > 0)
            {
                this.OnGetAmmo();
            }
        }

        public override void OnEnter()
        {
            // Cell (3,3) is kept as the shotgun chest position. The ammo chest later goes at cell
            // (4,3).
            this.centerOfRoom = this.script.Map.GetWorldPositionFromCell(3, 3);
            ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(
                string.Format("I don't know why I'm wasting my time with you. Last test, get a shotgun.",
                this.script.Player.Stats.PlayerGivenName),
                this.OnIntroComplete);
        }

        /// <summary>
        /// Callback for the intro message, so the chest appears only once the line has finished
        /// playing.
        /// </summary>
        private void OnIntroComplete(TalkingHeadPanel panel)
        {
            this.introComplete = true;
            this.SpawnChestWithShotgun();
            // The reminder callback checks gotShotgun again when it fires. If the player has
            // already picked up the shotgun during the delay, nothing is said.
            script.Scene.Timers.Create(5.0f, false, (delay) =>
                {
                    if (!gotShotgun)
                    {
                        var text = string.Format("Seriously? Open the chest with {0}. Hold {1} to pick up the shotgun.", 
                InputUtil.GetFriendlyButtonName(InputAction.Activate), 
                InputUtil.GetFriendlyButtonName(InputAction.PickupWeapon));
                        ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(text);
                    }
                });
        }

        private void SpawnChestWithShotgun()
        {
            // The chest is built, has its content loaded and its treasure class set, and only then
            // is it added to PropList, so the map never holds a chest whose content is not ready.
            this.shotgunChest = new Container(this.centerOfRoom, 0, Container.ContainerTypeEnum.Misc);
            this.shotgunChest.LoadContent(this.script.Content);
            this.shotgunChest.TreasureClass = "Low-Quality Shotgun";
            this.script.Map.PropList.Add(this.shotgunChest);
            this.script.Scene.EffectsManager.AddSmoke(this.centerOfRoom, Vector2.Zero, 1.5f, Color.White);
            this.spawnedShotgun = true;
        }

        private void OnGetShotgun()
        {
            this.gotShotgun = true;
            // The ammo chest is spawned from this message's completion callback, not right away,
            // so it appears only after the line has finished.
            ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(
                string.Format("Primary weapons like the shotgun require ammo. Get some from this container."),this.OnGetShotgunComplete);

            
        }

        private void OnGetShotgunComplete(TalkingHeadPanel talkingHead)
        {
            this.SpawnChestWithAmmo();
        }

        private void SpawnChestWithAmmo()
        {
            // Placed one cell over from the shotgun chest.
            Vector2 position = this.script.Map.GetWorldPositionFromCell(4, 3);
            this.ammoChest = new Container(position, 0, Container.ContainerTypeEnum.Ammo);
            this.ammoChest.LoadContent(this.script.Content);
            this.ammoChest.TreasureClass = "Ammo 3";
            this.script.Map.PropList.Add(this.ammoChest);
            this.script.Scene.EffectsManager.AddSmoke(position, Vector2.Zero, 1.5f, Color.White);
            this.spawnedAmmo = true;
        }

        private void OnGetAmmo()
        {
            // The flag is set before anything else so that later Update frames cannot re-enter
            // this method while the message plays.
            this.gotAmmo = true;
            this.RemoveChests();
            var text = string.Format("Your ammo is shown in the blue bar. If you run out, switch to your sidearm with {0}.",
                InputUtil.GetFriendlyButtonName(InputAction.CycleWeapon));
            ScreenManager.Instance.HudManager.TalkingHead.PlayMessage(text, this.OnGetAmmoComplete);
        }

        private void OnGetAmmoComplete(TalkingHeadPanel talkingHead)
        {
            // The next state is entered from a one-shot timer after the closing message, giving a
            // pause before the tutorial moves on.
            this.script.Scene.Timers.Create(3.0f, false, (timer) => { this.script.EnterState(new StateLearnItemCompare(this.script)); });
        }

        /// <summary>
        /// Each chest's physics body is removed from the world and the chest is taken off the map's
        /// prop list. This runs only for chests that were spawned, since each field stays null
        /// until its spawn method has run.
        /// </summary>
        private void RemoveChests()
        {
            if (this.spawnedShotgun)
            {
                this.script.Scene.World.RemoveBody(this.shotgunChest.Fixture.Body);
                this.script.Map.PropList.Remove(this.shotgunChest);
            }
            if (this.spawnedAmmo)
            {
                this.script.Scene.World.RemoveBody(this.ammoChest.Fixture.Body);
                this.script.Map.PropList.Remove(this.ammoChest);
            }

        }
    }
}
