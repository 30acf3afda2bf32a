/*
 * Builds the game's HUD in one of two modes, chosen by CurrentMode before LoadContent is called.
 * Gameplay mode loads fonts and the sprite sheet, creates the display components, registers them
 * for update and draw, and places them in one container centred by the layout manager. Menu mode
 * loads fonts and the sprite sheet but leaves both the component list and the container empty.
 * After a gameplay load, AttachEventHandlers wires a player's events to the displays, and drawing
 * goes through the base passes, with ShowHUD gating only the screen-space pass.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using GameStateManagement;
using HUD;
using ZomLib.Level;
using ZomLib.Level.Scripts;
using ZomLib.Stats;
using ZomLib.Level.Props;

namespace ZomLib.HUD
{
  public class ZomHUDManager : HUDManager
  {
    /// <summary>
    /// CurrentMode holds the enum's default, Menu, until it is set, so it must be changed to
    /// Gameplay before LoadContent for the gameplay displays to exist.
    /// </summary>
    public enum Mode
    {
      Menu,
      Gameplay
    }

    #region Tweaks
    /// <summary>
    /// When false, ammoDisplay is still created but is never registered, placed or subscribed; the
    /// three checks below must stay in step.
    /// </summary>
    protected static bool SHOW_AMMO_DISPLAY = false;
    #endregion

    #region Properties
    /// <summary>
    /// Only DrawScreenSpace reads this; the world-space and in-world passes ignore it.
    /// </summary>
    public bool ShowHUD { get; set; }

    public SpriteFont HudFont14 { get; protected set; }
    public SpriteFont HudFont18 { get; protected set; }
    public SpriteFont HudFont24 { get; protected set; }
    public SpriteFont HudFont48 { get; protected set; }
    public SpriteFont CreditsHeaderFont { get; protected set; }
    /// <summary>
    /// Each Setup call clears this manager's elements, so only the most recently built container is
    /// laid out.
    /// </summary>
    public AbstractLayoutManager LayoutManager { get; protected set; }

    public CharacterScreenDisplay CharacterScreenDisplay
    {
      get { return characterScreenDisplay; }
    }

    public WeaponDetailDisplay RightWeaponDisplay
    {
      get { return rightWeaponDisplay; }
    }

    public WeaponDetailDisplay LeftWeaponDisplay
    {
      get { return leftWeaponDisplay; }
    }

    public PlayerDisplay PlayerDisplay
    {
      get { return playerDisplay; }
    }

    public XPDisplay XPDisplay
    {
      get { return xpDisplay; }
    }

    public TalkingHeadDisplay TalkingHead
    {
      get { return talkingHeadDisplay; }
    }
    
    public Minimap Minimap
    {
      get { return minimap; }
    }

    public CountdownDisplay CountdownDisplay
    {
      get { return countdownDisplay; }
    }

    public MessageDisplay MessageDisplay
    {
      get { return messageDisplay; }
    }

    public bool CompareWeaponsActive { get; set; }
    #endregion

    #region Fields
    public Mode CurrentMode;

    protected PlayerDisplay playerDisplay;
    protected XPDisplay xpDisplay;
    protected Minimap minimap;
    protected TargetDisplay targetDisplay;
    protected Crosshair crosshair;
    protected CalloutDisplay calloutDisplay;
    protected ItemHighlightDisplay itemHightlightDisplay;
    protected AmmoDisplay ammoDisplay;
    protected ClipStatusDisplay clipStatusDisplay;
    protected HealthBarDisplay healthBarDisplay;
    protected CharacterScreenDisplay characterScreenDisplay;
    protected WeaponDetailDisplay rightWeaponDisplay;
    protected WeaponDetailDisplay leftWeaponDisplay;
    protected TalkingHeadDisplay talkingHeadDisplay;
    protected MessageDisplay messageDisplay;
    protected CountdownDisplay countdownDisplay;

    protected HUDContainer gameplayHUD;
    protected HUDContainer menuHUD;
    #endregion

    #region Construstors
    public ZomHUDManager(Viewport viewport)
    {
      LayoutManager = new AlignmentLayoutManager(viewport);
      ShowHUD = true;
    }

    public ZomHUDManager(Rectangle clientArea, Rectangle safeArea)
    {
      LayoutManager = new AlignmentLayoutManager(clientArea, safeArea);
      ShowHUD = true;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Replacing hudComponents with an empty list means that, in menu mode, base.LoadContent,
    /// Update and every draw pass have no components to visit.
    /// </summary>
    protected void LoadMenuContent(ContentManager content)
    {
      HudFont48 = content.Load<SpriteFont>("font\\hudFont48");
      HudFont24 = content.Load<SpriteFont>("font\\hudFont24");
      HudFont14 = content.Load<SpriteFont>("font\\hudFont14");
      HudFont18 = content.Load<SpriteFont>("font\\hudFont18");
      CreditsHeaderFont = content.Load<SpriteFont>("font\\creditsHeader");

      SpriteSheet = content.Load<SpriteSheet>(@"texture\hud\hudSpritesheet");

      hudComponents = new List<HUDComponent>(MAX_NUM_HUDCOMPONENTS);

      SetupMenuHUD();
    }

    /// <summary>
    /// HudFont48 and CreditsHeaderFont are not loaded here, so after a gameplay-only load they stay
    /// null unless a menu load set them earlier.
    /// </summary>
    protected void LoadGameplayContent(ContentManager content)
    {
      HudFont24 = content.Load<SpriteFont>("font\\hudFont24");
      HudFont14 = content.Load<SpriteFont>("font\\hudFont14");
      HudFont18 = content.Load<SpriteFont>("font\\hudFont18");
      
      SpriteSheet = content.Load<SpriteSheet>(@"texture\hud\hudSpritesheet");


      playerDisplay = new PlayerDisplay(this);
      xpDisplay = new XPDisplay(this);
      // The minimap takes the current scene's map, so a scene must already be current when
      // gameplay content loads.
      minimap = new Minimap(this, SceneManager.Instance.CurrentScene.Map);
      targetDisplay = new TargetDisplay(this);
      crosshair = new Crosshair(this);
      calloutDisplay = new CalloutDisplay(this);
      ammoDisplay = new AmmoDisplay(this);
      clipStatusDisplay = new ClipStatusDisplay(this);
      itemHightlightDisplay = new ItemHighlightDisplay(this);
      healthBarDisplay = new HealthBarDisplay(this);
      messageDisplay = new MessageDisplay(this);
      characterScreenDisplay = new CharacterScreenDisplay(this);
      rightWeaponDisplay = new WeaponDetailDisplay(this);
      leftWeaponDisplay = new WeaponDetailDisplay(this);
      talkingHeadDisplay = new TalkingHeadDisplay(this);
      countdownDisplay = new CountdownDisplay(this);
      countdownDisplay.Visible = false;

      // A fresh list drops anything registered earlier, so loading again does not register
      // components twice.
      hudComponents = new List<HUDComponent>(MAX_NUM_HUDCOMPONENTS);

      // Registration order is the order of update and drawing, so the crosshair, added last, is
      // drawn after the other screen-space components.
      AddComponent(playerDisplay);
      AddComponent(xpDisplay);
      AddComponent(minimap);
      AddComponent(targetDisplay);
      AddComponent(calloutDisplay);
      AddComponent(itemHightlightDisplay);
      if (SHOW_AMMO_DISPLAY) AddComponent(ammoDisplay);
      AddComponent(healthBarDisplay);
      AddComponent(clipStatusDisplay);
      AddComponent(messageDisplay);
      AddComponent(talkingHeadDisplay);
      AddComponent(characterScreenDisplay);
      AddComponent(rightWeaponDisplay);
      AddComponent(leftWeaponDisplay);
      AddComponent(countdownDisplay);
      AddComponent(crosshair);

      SetupGameplayHUD();
    }

    public override void LoadContent(ContentManager content)
    {
      switch (CurrentMode)
      {
        case Mode.Gameplay:
          // The mode-specific load runs first so that base.LoadContent loads the components it has
          // just registered.
          LoadGameplayContent(content);
          break;
        case Mode.Menu:
          LoadMenuContent(content);
          break;
      }

      base.LoadContent(content);
      Layout();
    }

    protected void SetupGameplayHUD()
    {
      // The container is sized to the safe area and centred, and the components placed in it are
      // aligned inside that area.
      gameplayHUD = new HUDContainer(LayoutManager.GetSafeSize());
      LayoutManager.ClearElements();

      ConstructGameplayHUD();
      LayoutManager.AddElement(gameplayHUD, new AlignmentConstraints { AlignmentType = Alignment.Center });
      Layout();
    }

    protected void SetupMenuHUD()
    {
      menuHUD = new HUDContainer(LayoutManager.GetSafeSize());
      // Clearing the elements drops any gameplay container, so after this call only the menu
      // container is laid out.
      LayoutManager.ClearElements();

      ConstructMenuHUD();
      LayoutManager.AddElement(menuHUD, new AlignmentConstraints { AlignmentType = Alignment.Center });
      Layout();
    }

    public void Layout()
    {
      LayoutManager.Layout();
    }

    /// <summary>
    /// A fresh container replaces the one SetupMenuHUD just created, so the container it then adds
    /// to the layout is this new, empty one.
    /// </summary>
    private void ConstructMenuHUD()
    {
      menuHUD.ClearElements();

      menuHUD = new HUDContainer(LayoutManager.GetSafeSize());
    }

    private void ConstructGameplayHUD()
    {
      gameplayHUD.ClearElements();

      // With the Xbox safe-area flag set, the margins are 0.05 vertical and 0 horizontal;
      // otherwise they are 0.1 and 0.05.
      gameplayHUD.AddElement(minimap, new AlignmentConstraints { AlignmentType = Alignment.BottomRight, VerticalMargin = ScreenManager.USE_XBOX_SAFE_AREA ? 0.05f : 0.1f, HorizontalMargin = ScreenManager.USE_XBOX_SAFE_AREA ? 0f : 0.05f });
      gameplayHUD.AddElement(playerDisplay, new AlignmentConstraints { AlignmentType = Alignment.BottomLeft, VerticalMargin = 0.08f });
      gameplayHUD.AddElement(xpDisplay, new AlignmentConstraints { AlignmentType = Alignment.BottomCenter, VerticalMargin = ScreenManager.USE_XBOX_SAFE_AREA ? 0f : 0.025f, AllowOutsideSafeArea = true });
      gameplayHUD.AddElement(targetDisplay, new AlignmentConstraints { AlignmentType = Alignment.TopCenter });
      if (SHOW_AMMO_DISPLAY) gameplayHUD.AddElement(ammoDisplay, new AlignmentConstraints { AlignmentType = Alignment.CenterRight });
      gameplayHUD.AddElement(messageDisplay, new AlignmentConstraints { AlignmentType = Alignment.Center });
      // This shares the bottom-right corner with the minimap, with its own vertical margin.
      gameplayHUD.AddElement(talkingHeadDisplay, new AlignmentConstraints { AlignmentType = Alignment.BottomRight, VerticalMargin = 0.05f });
      // Alignment values are combined with bitwise OR here, giving top-left with the Xbox
      // safe-area flag and top-centre without it.
      gameplayHUD.AddElement(characterScreenDisplay, new AlignmentConstraints { AlignmentType = (ScreenManager.USE_XBOX_SAFE_AREA ? (Alignment.Left | Alignment.Top) : (Alignment.Center | Alignment.Top)) });
      gameplayHUD.AddElement(rightWeaponDisplay, new AlignmentConstraints { AlignmentType = Alignment.CenterRight });
      gameplayHUD.AddElement(leftWeaponDisplay, new AlignmentConstraints { AlignmentType = Alignment.CenterLeft });
      gameplayHUD.AddElement(countdownDisplay, new AlignmentConstraints { AlignmentType = Alignment.TopCenter });
    }

    /// <summary>
    /// Attach any necessary event handlers between the player and the huid components 
    /// </summary>
    /// <param name="player"></param>
    public void AttachEventHandlers(Player player)
    {
      player.Stats.StatsChanged += new PlayerStats.StatsChangedHandler(playerDisplay.HandleStatsChanged);
      player.Stats.StatsChanged += new PlayerStats.StatsChangedHandler(xpDisplay.HandleStatsChanged);
      if (SHOW_AMMO_DISPLAY) player.Stats.StatsChanged += new PlayerStats.StatsChangedHandler(ammoDisplay.HandleStatsChanged);
      player.Stats.StatsChanged += new PlayerStats.StatsChangedHandler(characterScreenDisplay.HandleStatsChanged);
      // The events fire only on changes, so each display is also seeded once with the current
      // stats.
      characterScreenDisplay.HandleStatsChanged(player.Stats);
      player.LastTargetChanged += new Player.LastTargetChangedHandler(targetDisplay.HandleTargetUpdate);
      player.MinimapZoomIn += new EventHandler(minimap.OnMinimapZoomIn);
      player.MinimapZoomOut += new EventHandler(minimap.OnMinimapZoomOut);
      player.NearestPropChanged += new Player.NearestPropChangedHandler(calloutDisplay.HandleNearestPropChanged);
      player.ItemHighlightChanged += new Player.ItemHighlightChangedHandler(itemHightlightDisplay.HandleItemHighlight);


      // These two keep a reference to the player instead of subscribing to its events; the clip
      // display is seeded with the current weapon.
      clipStatusDisplay.Player = player;
      clipStatusDisplay.HandleWeaponChanged(player.CurrentWeapon);
      crosshair.Player = player;

      playerDisplay.HandleStatsChanged(player.Stats);
      xpDisplay.HandleStatsChanged(player.Stats);
    }

    internal void Reset()
    {
    }

    /// <summary>
    /// Unlike the draw passes, this visits every component, whatever its Enabled flag.
    /// </summary>
    internal virtual void DrawRenderTargets(GameTime gameTime, SpriteBatch spriteBatch)
    {
      foreach (HUDComponent component in hudComponents)
      {
        component.DrawRenderTarget(gameTime, spriteBatch);
      }
    }

    public override void DrawScreenSpace(GameTime gameTime, SpriteBatch spriteBatch)
    {
      // When ShowHUD is false, only the screen-space pass is hidden; world-space and in-world
      // components are still drawn.
      if (ShowHUD)
      {
        base.DrawScreenSpace(gameTime, spriteBatch);
      }
    }
    #endregion
  }
}
