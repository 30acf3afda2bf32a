/*
 * Frames a MinimapPanel with a floor label above it and relays zoom events and a tunable
 * transparency to it. LoadContent must run before drawing, since it builds the label, sets the
 * starting zoom and adds both elements. The map is hidden while the talking head or the weapon
 * comparison is up, and shroud redraws start only after a number of render-target frames.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using HUD;
using GameStateManagement;
using Tweaker;
using ZomDataTypes;
using ZomLib;
using Core;

namespace ZomLib.HUD
{
    public class Minimap : HUDComponent
    {
        protected MinimapPanel minimapPanel;
        protected static readonly Vector2 DEFAULT_MINIMAP_PANEL_SIZE = new Vector2(180f);
        protected HUDText floorText;
        [TweakBool]
        static bool DRAW = true;
        protected static readonly float ZOOM_AMOUNT = 0.05f;
        [TweakFloat(0.0f, 1.0f)]
        protected static float ALPHA = 0.5f;

        protected int frameSkip;

        public MinimapPanel Panel
        {
            get
            {
                return minimapPanel;
            }
        }

        /// <summary>
        /// The component is 180 by 210: the 180-pixel square map plus 30 pixels for the floor
        /// label.
        /// </summary>
        public Minimap(HUDManager hudManager, Map map)
            : base(hudManager, DEFAULT_MINIMAP_PANEL_SIZE + new Vector2(0f, 30f), false)
        {
            minimapPanel = new MinimapPanel(DEFAULT_MINIMAP_PANEL_SIZE, map);
        }

        public override void LoadContent(ContentManager content)
        {
            // Resetting the counter on every load delays the shroud again after each reload.
            frameSkip = 0;
            minimapPanel.LoadContent(content);
            // Starts ten zoom steps out: -0.05 * 10 = -0.5.
            minimapPanel.Zoom(-ZOOM_AMOUNT * 10.0f);

            floorText = HUDUtil.CreateText(GameStateManagement.ScreenManager.Instance.HudManager.HudFont14, 10);
            floorText.HasTextDropShadow = false;
            floorText.Tint = Color.Black;
            floorText.BackgroundColor = Color.White;
            floorText.HasBorder = true;
            floorText.BorderColor = Color.Black;
            floorText.BorderThickness = 2;
            floorText.DropShadowColor = Color.Black;
            floorText.DropShadowOffset = new Vector2(4f);
            floorText.HasDropShadow = true;
            floorText.TextAlignment = HUDText.TextAlignmentEnum.Center;

            floorText.Append("Floor: ");
            // The floor number is read once here, so the label shows the floor that was current at
            // load.
            floorText.Append( SceneManager.Instance.ConvertFloorForDisplay(SceneManager.Instance.FloorNumber) );
            // Width is the measured text plus 8 pixels of padding; height is the text height.
            floorText.SetSize(floorText.MeasureString() + new Vector2(8, 0));

            AddElement(floorText, new AlignmentConstraints
            {
                AlignmentType = Alignment.TopCenter
            });
            AddElement(minimapPanel, new AlignmentConstraints
            {
                AlignmentType = Alignment.BottomCenter,
            });
        }

        public override void Update(GameTime gameTime)
        {
            // Reapplied every update, so a new ALPHA value shows on the next frame.
            minimapPanel.Alpha = ALPHA;
        }

        public void OnMinimapZoomIn(object sender, EventArgs e)
        {
            minimapPanel.Zoom(ZOOM_AMOUNT);
        }

        public void OnMinimapZoomOut(object sender, EventArgs e)
        {
            minimapPanel.Zoom(-ZOOM_AMOUNT);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Assumes the HUD manager is a ZomHUDManager; the cast throws if it is not.
            bool talkingHeadActive = ((ZomHUDManager)hudManager).TalkingHead.Enabled;
            bool compareActive = ((ZomHUDManager)hudManager).CompareWeaponsActive;

            if (DRAW && !talkingHeadActive && !compareActive)
            {
                base.Draw(gameTime, spriteBatch);
            }
        }

        /// <summary>
        /// frameSkip counts up from 0, so calls 1 to 31 only increment it, and the shroud is first
        /// redrawn on the 32nd call. The base render-target pass always runs before the panel's own
        /// pass.
        /// </summary>
        public override void DrawRenderTarget(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // hold off on shroud updates for the first frames after loading
            if (frameSkip > 30)
            {
                minimapPanel.DrawUpdatedShroud();
            }
            else frameSkip++;

            base.DrawRenderTarget(gameTime, spriteBatch);
            minimapPanel.DrawRenderTarget(gameTime, spriteBatch);
        }
    }
}
