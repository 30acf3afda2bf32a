/*
 * Runs one level: LoadContent builds a gravity-free physics world, the scene's managers, the map
 * and its contents, and then the shadow and stencil resources. After that, the Player setter can
 * spawn the player. Update advances timers, the player and the managers, queries the world around
 * the player to rebuild the visible and shadow-caster lists, and steps physics. Draw turns those
 * lists into one light texture per light and merges them into a screen-sized shadow texture. It
 * then uses that texture as a stencil so moving entities show only where light reaches, and
 * multiplies it over the scene.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using ZomLib.Level;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision;
using ZomLib.Monsters;
using ZomLib.Input;
using ZomLib.Render;
using GameStateManagement;
using Core;
using ZomLib.Items;
using Tweaker;
using Shadows2D;
using ZomLib.Level.Props;
using ZomLib.Level.Scripts;
using ZomLib.HUD;
using ZomLib.Screens;
using ZomLib.Effects;
using ZomDataTypes;

namespace ZomLib
{
    public class Scene
    {
        /// <summary>
        /// Null when the level distribution names no script; Update and OnLevelLoadComplete both
        /// skip the script then.
        /// </summary>
        public LevelScript LevelScript { get; set; }
        #region Constants and Fields

        /// <summary>
        /// Zero on both axes, so the world never pulls bodies in any direction and they move only
        /// by the forces and velocities the game gives them.
        /// </summary>
        private static readonly Vector2 GRAVITY_VECTOR = new Vector2(0, 0f);

        // Values to control which elements of the game to draw/update, useful for debugging
        public static bool DRAW_MAP_DYNAMIC_LIGHTS = true;
        /// <summary>
        /// These switches are static, so changing one affects every Scene at once. Draw reads them
        /// each frame, so a change shows on the next frame without reloading the level.
        /// </summary>
        static bool DRAW_STATIC_FLOOR_DECALS = true;
        static bool DRAW_STATIC_WALL_DECALS = true;
        static bool DRAW_SPLATS = true;
        static bool DRAW_ENTITIES = true;
        static bool DRAW_HUD = true;
        static bool DRAW_MINI_MAP = true;
        static bool DRAW_PARTICLES = true;
        static bool DRAW_SHADOW_CASTER_RT = true;
        static bool DRAW_ENTITIES_IN_FOG_OF_WAR = true;
        static bool DRAW_SHADOW_OVERLAY = true;
        static bool DRAW_SHADOW_OVERLAY_TO_STENCIL = true;
        
       
        /// <summary>
        /// When a non-static, non-transparent entity is being drawn, how 
        /// wide of a radius is every direction from the center of the entity 
        /// to check for static shadow casters (in meters)
        /// </summary>
        [TweakFloat(1f, 30f)]
        protected static float CULL_WIDTH = 18.5f;

        /// <summary>
        /// When a non-static  entity is being drawn, how tall of a box from
        /// the center of the entity to check for static shadow casters (in meters)
        /// </summary>
        [TweakFloat(1f, 30f)]
        protected static float CULL_HEIGHT = 10.5f;

        /// <summary>
        /// For monsters and other movable objects, determine whether they are
        /// being hit by shadows in a greater range than static casters
        /// so they "pop" less since they won't be visible at a greater distance
        /// </summary>
        protected static float EXTENDED_CULL_WIDTH = 30;
        /// <summary>
        /// With half-sizes of 30 by 30 meters, the extended query covers a 60 by 60 meter square
        /// around the player. The draw query, with default constants, covers 37 by 21 meters, so
        /// walls just outside the screen still block light that falls inside it.
        /// </summary>
        protected static float EXTENDED_CULL_HEIGHT = 30;

        // Multiplier for flashlight brightness level
        [TweakFloat(0, 1f)]
        protected static float FLASHLIGHT_BRIGHTNESS = 0.85f;
        
        /// <summary>
        /// Passed to the map loader and used to seed Rand, so the same seed feeds both the same
        /// value and the same random sequence.
        /// </summary>
        protected int seed;
                
        // The physics world that holds and updates all of the objects
        // in the current level
        protected World world;
        
        // Reference to the thePlayer to utilize inside of
        // the class
        protected Player thePlayer;

        // All of the static objects that represent the level    
        protected Map map;

        // Controlls projectiels fired from weapons
        protected ProjectileManager projectileManager;

        // Controlls the lifetime and drawing of the pickups loaded from Tiled
        protected PickupManager pickupManager;

        // Handles loading of different themes of assets, walls, floors, etc.
        protected AssetManager assetManager;

        // Controls the spawning and updating of the monsters
        protected MonsterManager monsterManager;

        // Controls particles, decals, splats and other effects
        protected EffectsManager effectsManager;

        // Basic texture that just contains white full alpha pixels, useful for
        // drawing solid colors via alpha maps for shadows
        protected Texture2D blankTexture;

        // Basic effect that's set up (somewhat haphazardly) for rendering in world space
        protected BasicEffect worldSpaceBasicEffect;

        // Basic effect that's set up (somewhat haphazardly) for rendering in screen space
        protected BasicEffect screenSpaceBasicEffect;

        // Render target for the entities that cast shadows, uses the basic effect above
        protected RenderTarget2D shadowCasterProxyRT;

        // Content manager specific for the scene
        protected ContentManager sceneContentManager;

        // Total count of timers that govern time-based updates
        protected TimerCollection timers;

        // Total count of interpolators that control most value change over time
        protected InterpolatorCollection interpolators;

        // The current set of entities to be drawn, culled from physics world
        protected List<PhysicsObject> visibleDynamicPhysicsObjects;

        // The current set of static map objects to be drawn, culled from physics world
        protected List<PhysicsObject> visibleStaticMapObjects;

        // The current set of static floor map objects to be drawn, culled from physics world
        protected List<PhysicsObject> visibleStaticFloorObjects;

        // The current set of static props to be drawn, culled from physics world
        protected List<PhysicsObject> visibleStaticProps;

        // The current set of shadow casting entities in an expanded range
        protected List<PhysicsObject> visibleShadowCastersInExtendedRange;

        // Callbacks closed over for AABB physics queries
        protected Func<Fixture, bool> updateVisibleEntitiesInExtendedRangeCallback;
        protected Func<Fixture, bool> updateVisibleEntitiesCallback;
        protected Func<Fixture, bool> getNearestPropCallback;
        protected Func<Fixture, bool> updateVisibleEntitiesForMinimap;

        // Holds all props that are within interaction distance of the player
        protected List<Prop> nearbyProps;
            
        // Controls the rendering of player shadows
        private ShadowmapResolver playerShadowMapResolver;
        // Controls the rendering of flashlight shadows
        private ShadowmapResolver flashlightShadowMapResolver;

        // All of the light areas that will be cast given the current set of entities
        private List<LightArea> lightAreas;

        // The light area representing the flashlight
        private LightArea flashlightLightArea;

        // The light area representing the player
        private LightArea playerLightArea;

        // The master shadow overlay texture
        private RenderTarget2D screenShadows;

        // Blend state for combining shadow overlay with scene
        private BlendState shadowsBlendState;

        // Blend state for stencil operations
        private BlendState stencilBlendState;

        // Blend state for combining overlay shadows
        private BlendState combineShadowsBlendState;
        
        // Count of how many frames so far
        int frameCount;

        // Alpha test effect used when writing to the stencil buffer
        private AlphaTestEffect alphaFX;

        // Depth stencil state that writes the stencil mask
        private DepthStencilState depthStencilStateCreateMask;

        // Depth stencil state that tests against the stencil mask
        private DepthStencilState depthStencilStateTestMask;

        // Sprite sheet holding the flashlight texture
        private SpriteSheet flashlightSpriteSheet;

        // Name of the flashlight texture in the sprite sheet
        private string flashlightSpriteSheetIndex;

        // Origin of the flashlight texture when drawn
        private Vector2 flashLightTextureOrigin = new Vector2(0f, 256f);

        // Be able to sort entities by the y-axis for 2.5D effect
        protected PhysicsObjectSorter physObjSorter;

        // Sorts props by distance to player's position
        protected PropDistanceToPlayerSorter propSorter;

        // Hold on to list of props that the player has "discovered", either by being revealed in
        // LoS or by traignering something that reveals it to the player
        protected List<Prop> knownProps;

        // Holds map props within LoS of the player, to be checked by raycast
        protected List<Prop> propsToCheck;

        // Reference to the physics world
        public World World
        {
            get { return world; }
        }

        // Reference to player of the game
        public Player Player
        {
            get { return thePlayer; }
            // Assigning runs SpawnPlayer at once, which needs the world, the map and the scene
            // content manager from LoadContent. Assigning null makes SpawnPlayer build a fresh
            // Player with default health and XP.
            set
            {
                thePlayer = value;
                SpawnPlayer();
            }
        }

        // Reference to the static map
        public Map Map
        {
            get { return map; }
        }

        // Reference to subset of entities to be drawn
        public ReadOnlyCollection<PhysicsObject> VisibleDynamicPhysicsObjects
        {
            // AsReadOnly wraps the live list rather than copying it, so a caller holding this
            // collection sees it cleared and refilled on every Update.
            get { return visibleDynamicPhysicsObjects.AsReadOnly(); }
        }

        // Reference to subset of static objets to be drawn
        public ReadOnlyCollection<PhysicsObject> VisibleStaticMapObjects
        {
            get { return visibleStaticMapObjects.AsReadOnly(); }
        }

        // Reference to subset of static floor objects
        public ReadOnlyCollection<PhysicsObject> VisibleStaticFloorObjects
        {
            get { return visibleStaticFloorObjects.AsReadOnly(); }
        }

        // Reference to the manager of projectiles
        public ProjectileManager ProjectileManager
        {
            get { return projectileManager; }
        }
        
        // Reference to pickup items manager
        public PickupManager PickupManager
        {
            get { return pickupManager; }
        }

        // Return reference to the manager of assets
        public AssetManager AssetManager
        {
            get
            {
                return assetManager;
            }
        }

        // Return reference to the manager of effects
        public EffectsManager EffectsManager
        {
            get
            {
                return effectsManager;
            }
        }

        // Return reference to monster manager
        public MonsterManager MonsterManager
        {
            get
            {
                return monsterManager;
            }
        }

        // Return reference to time controlling timer collection
        public TimerCollection Timers
        {
            get
            {
                return timers;
            }
        }

        // Return reference to interpolators that control value changes over time
        public InterpolatorCollection Interpolators
        {
            get
            {
                return interpolators;
            }
        }

        // Reference to random number generator for the scene
        public Random Rand { get; protected set; }

        // Reference to the local content manager
        public ContentManager ContentManager
        {
            get { return sceneContentManager; }
        }

        // Proxy to player light area render target, used to draw light on the HUD
        public RenderTarget2D PlayerLightAreaRT
        {
            get
            {
                // DrawAllLightAreas refills this target every Draw, so it holds the most recently
                // resolved player light.
                return playerLightArea.RenderTarget;
            }
        }

        // Proxy to flashlight light area render texture, used to draw light on the HUD
        public RenderTarget2D FlashlightLightAreaRT
        {
            get
            {
                // flashlightLightArea is created only when NightMode is on during LoadContent;
                // otherwise the field stays null and this getter throws a NullReferenceException.
                return flashlightLightArea.RenderTarget;
            }
        }

        /// <summary>
        /// Returns the live list. A prop is appended when UpdateVisibleEntities finds a clear line
        /// of sight from it to the player, and is not queued for checking again after that.
        /// </summary>
        public List<Prop> KnownProps { get { return knownProps; } }
        #endregion

        #region Initialization

        // Controls whether the scene should draw with flashlight and narrower vision radius
        public bool NightMode { get; set; }

        /// <summary>
        /// Constructs a new Scene with a specific seed.
        /// The seed determines which random level is constructed.
        /// </summary>
        /// <param name="seed">The seed for random level generation.</param>
        public Scene(int seed)
        {
            // Only lists, sorters, collections and delegates are made here; the world, the
            // managers and all render resources exist only after LoadContent runs.
            this.seed = seed;

            this.timers = new TimerCollection();
            this.interpolators = new InterpolatorCollection();

            this.lightAreas = new List<LightArea>();

            this.visibleDynamicPhysicsObjects = new List<PhysicsObject>();
            this.visibleStaticMapObjects = new List<PhysicsObject>();
            this.visibleStaticFloorObjects = new List<PhysicsObject>();
            this.visibleStaticProps = new List<PhysicsObject>();
            this.visibleShadowCastersInExtendedRange = new List<PhysicsObject>();

            this.nearbyProps = new List<Prop>();
            this.propSorter = new PropDistanceToPlayerSorter();
            this.physObjSorter = new PhysicsObjectSorter();

            // Converting each callback method to a delegate once lets the per-frame physics
            // queries and raycasts reuse the same delegate instead of allocating a new one on
            // every call.
            this.updateVisibleEntitiesInExtendedRangeCallback = new Func<Fixture,bool>(UpdateVisibleEntitiesInExtendedRangeCallback);
            this.updateVisibleEntitiesCallback = new Func<Fixture, bool>(UpdateVisibleEntitiesCallback);
            this.getNearestPropCallback = new Func<Fixture, bool>(GetNearestPropCallback);
            this.updateVisibleEntitiesForMinimap = new Func<Fixture, bool>(UpdateVisibleEntitiesForMinimap);

            this.knownProps = new List<Prop>();
            this.propsToCheck = new List<Prop>();
            this.losRayCastCallback = new RayCastCallback(LineOfSightRaycastCallback);
            // Seeding Random with the level seed gives the MapPopulator, which receives this
            // instance, the same sequence every time the same seed is used.
            this.Rand = new Random(seed);
        }

        /// <summary>
        /// Constructs a new Scene with a default seed constant
        /// to determine the level to be built.
        /// </summary>
        public Scene() : this(0) { }

        /// <summary>
        /// Loads all the content required by the Scene via a LevelDistribution.
        /// </summary>
        /// <param name="content">The RTC ContentManager from the Game being run.</param>
        /// <param name="levelDistribution">The LevelDistribution to be used for enemy placement among other things.</param>
        /// <param name="mapLoader">Custom map loader that's defined by the game to load a specific set of maps based on the specified floor number.</param>
        public void LoadContent(ContentManager content, LevelDistribution levelDistribution, Func<LevelDistribution, int, Map> mapLoader)
        {
            // Set night mode/flashlight on if the level distribution wants surface lighting
            // disabled, otherwise disable it
            this.NightMode = levelDistribution.NightMode;
            
            // A scene-owned content manager that shares the game's services; everything loaded
            // through it is released together in UnloadContent. NightMode is set before this
            // because LoadShadowContent picks resolver and light sizes from it.
            this.sceneContentManager = new ContentManager(content.ServiceProvider, "Content");

            // Construct the physics world
            this.world = new World(GRAVITY_VECTOR);
            
            // Load the projectile manager
            this.projectileManager = new ProjectileManager(this);
            this.projectileManager.LoadContent(this.sceneContentManager);

            // Load the pickup manager
            this.pickupManager = new PickupManager();
            this.pickupManager.LoadContent(this.sceneContentManager);
            
            // Load the asset manager
            this.assetManager = new AssetManager();
            this.assetManager.LoadContent(this.sceneContentManager, levelDistribution.Theme);

            // Manages monsters, attacks, and behaviors
            this.monsterManager = new MonsterManager();
            this.monsterManager.LoadContent(this.sceneContentManager, levelDistribution);

            // Manages effects (particles).
            this.effectsManager = new EffectsManager();
            this.effectsManager.LoadContent(sceneContentManager);

            // Create blank texture for later use as alpha mask for shadow drawing
            this.blankTexture = new Texture2D(Singleton<RenderManager>.Instance.GraphicsDevice, 1, 1);
            // A 1x1 opaque white texture; stretched and tinted, it can fill any rectangle with a
            // solid color.
            this.blankTexture.SetData<Color>(new Color[] { Color.White });

            // Load basic effects for world space rendering
            this.worldSpaceBasicEffect = new BasicEffect(Singleton<RenderManager>.Instance.GraphicsDevice);
            // Only World is fixed here. UpdateBasicEffectMatrix and DrawShadowCasters overwrite
            // View and Projection before each use, so this one effect serves both camera space and
            // light space.
            this.worldSpaceBasicEffect.World = Matrix.Identity;
            this.worldSpaceBasicEffect.TextureEnabled = true;
            this.worldSpaceBasicEffect.VertexColorEnabled = true;

            // Load basic effects for screen space rendering
            this.screenSpaceBasicEffect = new BasicEffect(Singleton<RenderManager>.Instance.GraphicsDevice);
            // CreateShadowsTexture sets View and Projection each frame from the camera's
            // screen-space matrices.
            this.screenSpaceBasicEffect.World = Matrix.Identity;
            this.screenSpaceBasicEffect.TextureEnabled = true;
            this.screenSpaceBasicEffect.VertexColorEnabled = true;
            
            // Load the map for this level
            this.map = mapLoader.Invoke(levelDistribution, seed);

            // Fill the scene with objects to obstruct the player and to monsters
            // based on how the map has been generated
            PopulateCurrentMap(levelDistribution);

            // Load shadows
            LoadShadowContent();

            // Set up hud
            ScreenManager.Instance.HudManager.CurrentMode = ZomHUDManager.Mode.Gameplay;
            ScreenManager.Instance.HudManager.LoadContent(sceneContentManager);

            // Resolved last, after the map and HUD exist. The script is only created here; its
            // OnLevelLoad waits for OnLevelLoadComplete.
            this.LevelScript = this.GetLevelScriptByName(levelDistribution.LevelScriptName);
            
        }

        public void OnLevelLoadComplete()
        {
            // When no script was named, LevelScript is null and this does nothing.
            if (this.LevelScript != null)
            {
                this.LevelScript.OnLevelLoad();
            }
        }

        private LevelScript GetLevelScriptByName(string name)
        {
            LevelScript script = null;
            // A null or empty name means the level has no script.
            if (name == null || name.Equals(String.Empty))
            {
                return null;
            }
            
            // The name is looked up as a type in the ZomLib.Level.Scripts namespace. Type.GetType
            // searches only the calling assembly and mscorlib for an unqualified name. A name that
            // matches no type gives null and CreateInstance throws. The type needs a public
            // parameterless constructor and must derive from LevelScript for the cast.
            script = (LevelScript)Activator.CreateInstance(Type.GetType("ZomLib.Level.Scripts." + name));
            return script;
        }
        /// <summary>
        /// Load the subset of monsters, pickups, lights, props, etc.
        /// that belong on the current map
        /// </summary>
        private void PopulateCurrentMap(LevelDistribution levelDistribution)
        {
            // Load the props in
            var populator = new MapPopulator(Rand);
            // The populator gets the scene's Rand, so prop and decoration placement follows the
            // level seed.
            populator.LoadContent(sceneContentManager, Singleton<SceneManager>.Instance.FloorNumber);
            // Props are added while the map has no physics world yet. map.World is assigned and
            // map.LoadContent runs only afterwards.
            populator.AddProps(map, Singleton<SceneManager>.Instance.FloorNumber, Singleton<SceneManager>.Instance.IsFirstFloor, Singleton<SceneManager>.Instance.IsLastFloor, levelDistribution);
            
            // Give the map a physics world
            this.map.World = this.world;
            // Monster population and decorations follow the map's content load. Wall materials
            // come last, from the same theme the asset manager loaded.
            this.map.LoadContent(this.sceneContentManager);
            
            // Add the right kind of monsters to the map and spawn them at
            // the predetermined spawnpoints
            monsterManager.PopulateMap(sceneContentManager, levelDistribution);

            // Add some random decorations to the map
            populator.AddDecorations(map, levelDistribution);

            // Set each map with their respective texture
            this.map.SetWallMaterials(levelDistribution.Theme);
        }

        /// <summary>
        /// Load stencil masking content
        /// </summary>
        private void LoadStencilContent()
        {
            // Pixel-space projection that matches the 1280 by 720 shadow render targets, with y
            // growing downward, so a texture drawn at the origin covers the target exactly.
            Matrix proj = Matrix.CreateOrthographicOffCenter(0, 1280f, 720f, 0.0f, 0, 1.0f);
            alphaFX = new AlphaTestEffect(Singleton<RenderManager>.Instance.GraphicsDevice);
            // With AlphaFunction Greater and ReferenceAlpha 0, every pixel with alpha above zero
            // passes and reaches the stencil. Fully transparent pixels are discarded and leave the
            // stencil untouched.
            alphaFX.AlphaFunction = CompareFunction.Greater;
            alphaFX.VertexColorEnabled = true;
            alphaFX.DiffuseColor = Color.White.ToVector3();
            alphaFX.ReferenceAlpha = 0;
            alphaFX.World = Matrix.Identity;
            alphaFX.View = Matrix.Identity;
            alphaFX.Projection = proj;

            stencilBlendState = new BlendState();
            // Only the alpha channel is written, so drawing through this state changes the stencil
            // without changing the visible color.
            stencilBlendState.ColorWriteChannels = ColorWriteChannels.Alpha;
            stencilBlendState.AlphaSourceBlend = Blend.SourceAlpha;
            stencilBlendState.AlphaDestinationBlend = Blend.One;
            stencilBlendState.ColorSourceBlend = Blend.SourceAlpha;
            stencilBlendState.ColorDestinationBlend = Blend.One;

            // The source is scaled by its own alpha and added to what is already there, so
            // overlapping lights add up their brightness instead of covering each other.
            combineShadowsBlendState = new BlendState();
            combineShadowsBlendState.ColorWriteChannels = ColorWriteChannels.All;
            combineShadowsBlendState.AlphaSourceBlend = Blend.SourceAlpha;
            combineShadowsBlendState.AlphaDestinationBlend = Blend.One;
            combineShadowsBlendState.ColorSourceBlend = Blend.SourceAlpha;
            combineShadowsBlendState.ColorDestinationBlend = Blend.One;

            // Every pixel that survives the alpha test increments its stencil value, whatever that
            // value is; ReferenceStencil plays no part with the Always function.
            depthStencilStateCreateMask = new DepthStencilState();
            depthStencilStateCreateMask.StencilEnable = true;
            depthStencilStateCreateMask.StencilFunction = CompareFunction.Always;
            depthStencilStateCreateMask.StencilPass = StencilOperation.Increment;
            depthStencilStateCreateMask.ReferenceStencil = 1;
            depthStencilStateCreateMask.DepthBufferEnable = false;

            // Passes where the reference 2 is less than or equal to the stored value, so only
            // pixels incremented to at least 2 are drawn. Example: the stencil is cleared to 1 and
            // a lit overlay pixel raises it to 2, which passes; an unlit pixel stays at 1 and is
            // discarded.
            depthStencilStateTestMask = new DepthStencilState();
            depthStencilStateTestMask.StencilEnable = true;
            depthStencilStateTestMask.StencilFunction = CompareFunction.LessEqual;
            depthStencilStateTestMask.StencilPass = StencilOperation.Keep;
            depthStencilStateTestMask.ReferenceStencil = 2;
            depthStencilStateTestMask.DepthBufferEnable = false;
        }

        /// <summary>
        /// Load shadowmapping content for use in processing of
        /// final shadows
        /// </summary>
        private void LoadShadowContent()
        {
            // Quad render component for drawing to shadow resolvers
            var renderComponent = new QuadRenderComponent();
            // One quad renderer is shared by both shadow resolvers.
            renderComponent.LoadContent(sceneContentManager);

            // Create shadow resolvers that will take in the generated shadow textures
            // and make them into soft-edged shadow textures that can then be drawn onto individual
            // light areas.
            if (NightMode)
            {
                // At night, the player light area is 512 with a 256 resolver, and the flashlight
                // area is 2048 with a 512 resolver. By day, one 2048 player area is resolved at
                // 1024. The flashlight area is never added to lightAreas; it is drawn separately.
                this.playerShadowMapResolver = new ShadowmapResolver(Singleton<RenderManager>.Instance.GraphicsDevice,
                                                            renderComponent, ShadowmapSize.Size256, ShadowmapSize.Size128);
                this.playerShadowMapResolver.LoadContent(sceneContentManager);

                this.flashlightShadowMapResolver = new ShadowmapResolver(Singleton<RenderManager>.Instance.GraphicsDevice,
                                                            renderComponent, ShadowmapSize.Size512, ShadowmapSize.Size128);
                this.flashlightShadowMapResolver.LoadContent(sceneContentManager);

                // Create top level lights that will represent the flashlight and the player's vision
                this.flashlightLightArea = new LightArea(Singleton<RenderManager>.Instance.GraphicsDevice, ShadowmapSize.Size2048);
                this.playerLightArea = new LightArea(Singleton<RenderManager>.Instance.GraphicsDevice, ShadowmapSize.Size512);
            }
            else
            {
                this.playerShadowMapResolver = new ShadowmapResolver(Singleton<RenderManager>.Instance.GraphicsDevice,
                                                                        renderComponent, ShadowmapSize.Size1024, ShadowmapSize.Size128);
                this.playerShadowMapResolver.LoadContent(sceneContentManager);
                // Create top level light that will represent the player's vision
                this.playerLightArea = new LightArea(Singleton<RenderManager>.Instance.GraphicsDevice, ShadowmapSize.Size2048);
            }
            // Add top level lights into the light list
            this.lightAreas.Add(this.playerLightArea);

            // Create the final render target the final shadows will be render onto
            // before being drawn onto the screen
            screenShadows = new RenderTarget2D(Singleton<RenderManager>.Instance.GraphicsDevice, 1280, 720, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            // Create the render target that shadow casters will be rasterized to before they are
            // drawn to light areas
            this.shadowCasterProxyRT = new RenderTarget2D(Singleton<RenderManager>.Instance.GraphicsDevice, 1280, 720);

            // Create the blend state used to combine the shadows
            shadowsBlendState = new BlendState();
            // The result is overlay times scene color plus scene color times BlendFactor, that is
            // scene × (overlay + factor). Example at night with factor 0.18: a scene value of 0.5
            // under a black overlay becomes 0.09, and under a white overlay 0.59.
            shadowsBlendState.ColorSourceBlend = Blend.DestinationColor;
            shadowsBlendState.AlphaSourceBlend = Blend.DestinationColor;
            shadowsBlendState.ColorDestinationBlend = Blend.BlendFactor;
            shadowsBlendState.AlphaDestinationBlend = Blend.BlendFactor;

            // The intensity of the lights will control how dark the shadows
            // are in the shadow overlay
            if (NightMode)
            {
                // A lower factor keeps unlit areas darker: 18% of the scene stays visible at
                // night, against 50% by day.
                shadowsBlendState.BlendFactor = new Color(0.18f, 0.18f, 0.18f);
            }
            else
            {
                shadowsBlendState.BlendFactor = new Color(0.5f, 0.5f, 0.5f);
            }

            if (NightMode)
            {
                // The asset manager's sprite sheet, loaded for the level theme, must contain this
                // entry or the lookup below fails.
                this.flashlightSpriteSheetIndex = "flashlight_narrow_512_512";
                this.flashlightSpriteSheet = assetManager.SpriteSheet;
                var sourceRectangle = this.flashlightSpriteSheet.SourceRectangle(flashlightSpriteSheetIndex);
                // The origin sits on the left edge, halfway down the sprite, so the rotated cone
                // starts at the light position and spreads along the aim direction.
                this.flashLightTextureOrigin = new Vector2(0, sourceRectangle.Height / 2);
            }

            // Creates alphaFX and the stencil and blend states that the first Draw needs.
            LoadStencilContent();

            // Add light areas into the shadow processing phase
            foreach (var light in this.map.Lights)
            {
                // Each static map light gets its own 256 light area at a fixed position. These
                // follow the player light in lightAreas, so all of them are redrawn and resolved
                // every frame.
                var lightArea = new LightArea(Singleton<RenderManager>.Instance.GraphicsDevice, ShadowmapSize.Size256);
                lightArea.LightPosition = light.Position;
                this.lightAreas.Add(lightArea);
            }
        }
        
        /// <summary>
        /// Spawns the player in their current spawn point given the pre-loaded
        /// map
        /// </summary>
        private void SpawnPlayer()
        {
            // True only when no player was assigned, which is what the Player setter hits when
            // given null.
            bool playerCreated = (thePlayer == null);
            
            if (playerCreated)
            {
                thePlayer = new Player();
            }
            
            // Always reset the current scene of the player
            thePlayer.Scene = this;

            // Create a physics body for the thePlayer to have movement
            // and collision
            thePlayer.Fixture = FixtureFactory.CreateCircle(this.World, Player.PHYSICS_SIZE, 1f);

            // If the thePlayer has never been equipped with weapons before
            // give default health and stats, else leave them as they are
            if (playerCreated || !thePlayer.HasBeenInitialized)
            {
                // A player carried over from an earlier floor keeps its health and XP; only a new
                // player, or one never initialised, gets the defaults.
                thePlayer.GiveDefaultHealthAndXP();
                thePlayer.HasBeenInitialized = true;
            }

            // Load the thePlayer content
            thePlayer.LoadContent(sceneContentManager);
            // Every call builds a new circle fixture in this scene's world for the player. The
            // spawn point depends on whether the last floor change went down the stairs.
            thePlayer.SetSelectedWeapon(thePlayer.CurrentWeaponType);
                        
            // Set the starting position of the thePlayer to whatever the map
            // Dictates
            thePlayer.Fixture.Body.Position = map.GetPlayerSpawnPoint(Singleton<SceneManager>.Instance.WentDownStairs);

            // Tie hud up to player's events
            ScreenManager.Instance.HudManager.AttachEventHandlers(thePlayer);

            // Attach events
            thePlayer.PlayerDied += HandlePlayerDeath;
        }


        public void HandlePlayerDeath(object sender, EventArgs e)
        {
            // Each death event pushes a new game-over screen on top of the scene.
            ScreenManager.Instance.AddScreen(new GameOverMenuScreen());
        }
        #endregion

        #region Unload

        /// <summary>
        /// Unload the content for the Scene.
        /// </summary>
        public void UnloadContent()
        {
            // Releases every asset loaded through the scene's manager. After Dispose, that manager
            // cannot load anything again.
            this.sceneContentManager.Unload();
            this.sceneContentManager.Dispose();

            // Graphics resources created directly by the scene are not owned by the content manager.
            this.blankTexture.Dispose();
            this.worldSpaceBasicEffect.Dispose();
            this.screenSpaceBasicEffect.Dispose();
            this.alphaFX.Dispose();
            this.shadowCasterProxyRT.Dispose();
            this.screenShadows.Dispose();
            foreach (var lightArea in this.lightAreas)
            {
                lightArea.RenderTarget.Dispose();
            }
            if (this.flashlightLightArea != null)
            {
                this.flashlightLightArea.RenderTarget.Dispose();
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Update the level and its entities.
        /// </summary>
        /// <param name="gameTime">The GameTime given by XNA.</param>
        public void Update(GameTime gameTime)
        {
            // Update movable entities in the map
            this.timers.Update(gameTime);
            this.interpolators.Update(gameTime);
            this.thePlayer.Update(gameTime);
            this.projectileManager.Update(gameTime);
            // The visibility queries that follow run after the player update, so both cull boxes
            // are centred on the player's new position.
            this.effectsManager.Update(gameTime);

            // Get the geometry that is within render range
            // But slightly extended for shadow casters
            this.UpdateVisibleEntitiesInExtendedRange();
            // Get all geometry that is within render range and will
            // be drawn
            this.UpdateVisibleEntities();
            
            // Monsters update after the visibility lists are rebuilt and before the physics step
            // moves any body.
            this.monsterManager.Update(gameTime);

            // Update the physics world
            var elapsedS = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Steps by the real elapsed frame time, so a long frame moves bodies farther in a
            // single step.
            this.world.Step(elapsedS);

            // Runs after the step, once the world has finished this frame's collision handling.
            this.monsterManager.HandleMonsterPostDeath();
            
            // Lock the camera onto the Player
            Singleton<SceneManager>.Instance.CameraMan.TargetPosition = thePlayer.Position;
            
            // Update effects that are painted to HUD
            ScreenManager.Instance.HudManager.Update(gameTime);

            // The level script updates last, after physics, the camera and the HUD.
            if (this.LevelScript != null)
            {
                LevelScript.Update(gameTime);
            }
        }
        #endregion

        #region Update Helper Methods

        /// <summary>
        /// Fills the wall and floor lists with every such object inside a 10000 by 10000 meter box
        /// around the origin, not only those near the player. It shares these lists with
        /// UpdateVisibleEntities, so the result lasts only until the next Update clears them.
        /// Calling it between Update and Draw makes Draw render every wall and floor.
        /// </summary>
        public void UpdateVisibleEntitiesForMinimap()
        {
            // Clear the old entities that were visible before
            visibleStaticMapObjects.Clear();
            visibleStaticFloorObjects.Clear();

            // Get the current Scene's position
            Vector2 midPoint = Vector2.Zero;

            // Construct the WCC (ignore AABB) to execute the physics query and
            // fetch all potentially collided bodies into the AABB defined by the WCC
            Vector2 WCCHalfSizeWorldSpace = new Vector2(5000);
            AABB mapRect;
            mapRect.LowerBound = midPoint - WCCHalfSizeWorldSpace;
            mapRect.UpperBound = midPoint + WCCHalfSizeWorldSpace;
            world.QueryAABB(updateVisibleEntitiesForMinimap, ref mapRect);

        }

        /// <summary>
        /// Only walls and floors are collected; returning true keeps the query going over every
        /// fixture in the box.
        /// </summary>
        protected bool UpdateVisibleEntitiesForMinimap(Fixture fixture)
        {
            if (fixture.UserData != null)
            {
                if (fixture.UserData is StaticMapObject)
                {
                    this.visibleStaticMapObjects.Add((PhysicsObject)fixture.UserData);
                }
                else if (fixture.UserData is FloorMapObject)
                {
                    this.visibleStaticFloorObjects.Add((PhysicsObject)fixture.UserData);
                }
            }
            return true;
        }

        /// <summary>
        /// Get a list of the visible entities currently in the
        /// physical world.
        /// </summary>
        protected void UpdateVisibleEntitiesInExtendedRange()
        {
            // Clear all old entities.
            visibleShadowCastersInExtendedRange.Clear();

            // Get the current Scene's "center position"
            Vector2 playerMidpoint = thePlayer.Position;

            // Construct the WCC (ignore AABB) to execute the physics query and
            // fetch all potentially collided bodies into the AABB defined by the WCC
            Vector2 cullZoneHalfSize = new Vector2(EXTENDED_CULL_WIDTH, EXTENDED_CULL_HEIGHT);
            // The box is centred on the player and is twice the extended half-size on each side.
            AABB mapRect;
            mapRect.LowerBound = playerMidpoint - cullZoneHalfSize;
            mapRect.UpperBound = playerMidpoint + cullZoneHalfSize;
            world.QueryAABB(updateVisibleEntitiesInExtendedRangeCallback, ref mapRect);
        }

        /// <summary>
        /// Walls and doors are the only shadow casters; DrawShadowCasters draws just this list into
        /// each light area.
        /// </summary>
        protected bool UpdateVisibleEntitiesInExtendedRangeCallback(Fixture fixture)
        {
            if (fixture.UserData != null)
            {
                if (fixture.UserData is StaticMapObject || fixture.UserData is DoorProp)
                {
                    this.visibleShadowCastersInExtendedRange.Add((PhysicsObject)fixture.UserData);
                }
            }
            return true;
        }
        /// <summary>
        /// Get a list of the visible entities currently in the
        /// physical world.
        /// </summary>
        protected void UpdateVisibleEntities()
        {
            // Clear the old entities that were visible before
            visibleDynamicPhysicsObjects.Clear();
            visibleStaticMapObjects.Clear();
            visibleStaticFloorObjects.Clear();
            visibleStaticProps.Clear();
            // propsToCheck is rebuilt every frame, while knownProps keeps growing across frames.
            propsToCheck.Clear();

            // Get the current Scene's "center position"
            Vector2 playerMidpoint = thePlayer.Position;

            // Construct the WCC (ignore AABB) to execute the physics query and
            // fetch all potentially collided bodies into the AABB defined by the WCC
            Vector2 cullZoneHalfSize = new Vector2(CULL_WIDTH, CULL_HEIGHT);
            // With CULL_WIDTH 18.5 and CULL_HEIGHT 10.5, a player at (100, 50) gives a box from
            // (81.5, 39.5) to (118.5, 60.5).
            AABB mapRect;
            mapRect.LowerBound = playerMidpoint - cullZoneHalfSize;
            mapRect.UpperBound = playerMidpoint + cullZoneHalfSize;
            world.QueryAABB(updateVisibleEntitiesCallback, ref mapRect);

            foreach (var missingProp in this.propsToCheck)
            {
                // The ray runs from the prop to the player, and the callback keeps the nearest
                // blocking fixture. The prop counts as discovered only when that nearest hit is a
                // Player. Both are cleared first, so a ray that reports nothing discovers nothing.
                this.seeSomething = false;
                this.visibleFixture = null;
                this.world.RayCast(this.losRayCastCallback, missingProp.Fixture.Body.Position, thePlayer.Position);
                if (this.seeSomething && this.visibleFixture != null)
                {
                    if (this.visibleFixture.UserData is Player)
                    {
                        System.Console.Out.WriteLine("Discovered {0} at pos {1}", missingProp.Name, missingProp.Fixture.Body.Position);
                        // A discovered prop joins knownProps, and the callback stops queuing it on
                        // later frames.
                        this.knownProps.Add(missingProp);
                    }
                }
            }

            // Sorting by Y plus SortValue makes objects lower on screen draw later and overlap
            // those above. Example: A at y 4.0 with SortValue 0.5 sorts at 4.5, so it draws after
            // B at y 4.2 with SortValue 0.
            visibleDynamicPhysicsObjects.Sort(physObjSorter);
        }

        protected bool UpdateVisibleEntitiesCallback(Fixture fixture)
        {
            if (fixture.UserData != null)
            {
                // The specific classes are tested first because they are also cast to
                // PhysicsObject. The generic PhysicsObject case must stay last so it catches only
                // the remaining objects, and it keeps only those marked IsRenderable.
                if (fixture.UserData is StaticMapObject)
                {
                    this.visibleStaticMapObjects.Add((PhysicsObject)fixture.UserData);
                }
                else if (fixture.UserData is DoorProp)
                {
                    this.visibleStaticProps.Add((PhysicsObject)fixture.UserData);
                }
                else if (fixture.UserData is FloorMapObject)
                {
                    this.visibleStaticFloorObjects.Add((PhysicsObject)fixture.UserData);
                }
                else if (fixture.UserData is PhysicsObject)
                {
                    PhysicsObject newEntity = (PhysicsObject)fixture.UserData;
                    if (newEntity.IsRenderable)
                    {
                        this.visibleDynamicPhysicsObjects.Add(newEntity);
                    }
                }


                // Apart from the draw lists, doors and stairs not yet in knownProps are queued for
                // the line-of-sight raycast. Contains is a linear search over knownProps.
                if (fixture.UserData is DoorProp || fixture.UserData is Stair)
                {
                    if (!this.knownProps.Contains((Prop)fixture.UserData))
                    {
                        propsToCheck.Add((Prop)fixture.UserData);                        
                    }
                }
            }
            return true;
        }


        protected RayCastCallback losRayCastCallback;
        /// <summary>
        /// Cleared before each RayCast in UpdateVisibleEntities, set by LineOfSightRaycastCallback
        /// when the ray hits a blocking fixture, and read after the cast.
        /// </summary>
        protected bool seeSomething;
        /// <summary>
        /// The nearest blocking fixture reported during the last raycast.
        /// </summary>
        protected Fixture visibleFixture;

        protected float LineOfSightRaycastCallback(Fixture hitFixture, Vector2 hitPoint, Vector2 hitNormal, float fraction)
        {
            // Sensors, fixtures without user data, objects not SolidToRayProjectiles and monsters
            // are ignored by returning -1, so they neither block the ray nor count as a hit. User
            // data on any other fixture must be a PhysicsObject for the cast.
            if (hitFixture == null || hitFixture.UserData == null || hitFixture.IsSensor || !((PhysicsObject)hitFixture.UserData).SolidToRayProjectiles || hitFixture.UserData is Monster)
            {
                return -1;
            }
            this.seeSomething = true;
            this.visibleFixture = hitFixture;
            // Returning the hit fraction clips the ray at this point, so later reports can only be
            // nearer; the values left after the cast belong to the nearest blocking fixture.
            return fraction;
        }

        /// <summary>
        /// Removes a monster from the world when it dies
        /// </summary>
        /// <param name="monster"></param>
        public void RemoveMonster(Monster monster)
        {

            // Remove last visible monster
            monsterManager.Remove(monster);
            // A monster owns two bodies, one for movement and one for its hitbox, and both leave
            // the world here after the manager drops the monster.
            world.RemoveBody(monster.Fixture.Body);
            world.RemoveBody(monster.Hitbox.Fixture.Body);
            
        }
        #endregion
        #region HandleInput
        /// <summary>
        /// Make the thePlayer move around, shoot, interact with geometry.
        /// </summary>
        /// <param name="input">Current input state.</param>
        /// <param name="playerIndex">The current playerIndex/controller.</param>
        public void HandleInput(InputState input, int playerIndex)
        {
            // A fresh PlayerInput is built from this frame's input state on every call.
            thePlayer.PlayerInput = new PlayerInput(input, playerIndex);

            PlayerIndex? controllingPlayerIndex = ScreenManager.Instance.GetControllingPlayer();
            // The stat menu is checked only when a controlling player exists, and the character
            // screen opens for that same player.
            if (controllingPlayerIndex.HasValue)
            {
                if (input.IsStatMenu(ScreenManager.Instance.GetControllingPlayer()))
                {
                    // Display sub-menu of character screen
                    ScreenManager.Instance.AddScreen(new CharacterScreen(), ScreenManager.Instance.GetControllingPlayer());
                }
            }
        }

        #endregion

        #region Draw
        /// <summary>
        /// Render the level and its entities.
        /// </summary>
        /// <param name="gameTime">The GameTime given by XNA.</param>
        /// <param name="spriteBatch">Currently used SpriteBatch for drawing.</param>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            bool isHiDef = Singleton<RenderManager>.Instance.IsHiDef;
            
            if (DRAW_MINI_MAP)
            {
                // When the minimap panel's render targets lost their contents, they are redrawn
                // before the HUD draws its render targets this frame.
                if (ScreenManager.Instance.HudManager.Minimap.Panel.ContentLost)
                {
                    Console.WriteLine("Minimap contents lost, recreating...");
                    ScreenManager.Instance.HudManager.Minimap.Panel.DrawMinimapRTs();
                    ScreenManager.Instance.HudManager.Minimap.Panel.ContentLost = false;
                }

                ScreenManager.Instance.HudManager.DrawRenderTargets(gameTime, spriteBatch);
            }
            
            // Give the light manager data for drawing lights later
            DrawAllLightAreas(gameTime, spriteBatch);
            // Create shadow texture through which we'll see the scene
            CombineShadows(spriteBatch);
            // Draw shadow casters through render target so that shadows can be rendered
            // with a cookie cutter
            if (!DRAW_MAP_DYNAMIC_LIGHTS)
            {
                // With dynamic lights off, the shadow texture just built is overwritten with
                // white. The overlay then brightens by the blend factor instead of darkening, and
                // the stencil pass marks every pixel as lit.
                CreateBlankShadowTexture();
            }
            // Silhouettes of visible walls and doors go into shadowCasterProxyRT, which is drawn
            // over the darkened scene near the end of this method.
            DrawVisibleShadowCasters(gameTime, spriteBatch);

            // All light and shadow targets are finished here; everything below draws to the back
            // buffer target, cleared to black first.
            Singleton<RenderManager>.Instance.GraphicsDevice.SetRenderTarget(Singleton<RenderManager>.Instance.BackBufferRT);
            Singleton<RenderManager>.Instance.GraphicsDevice.Clear(Color.Black);

            // Draw entities unaffected by stencil or FOW
            if (DRAW_ENTITIES_IN_FOG_OF_WAR)
            {
                // UpdateBasicEffectMatrix must run before each world-space batch, because
                // DrawShadowCasters leaves the shared effect in light space.
                UpdateBasicEffectMatrix();
                spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, worldSpaceBasicEffect);
                // Floors, decals, walls and doors are drawn before the stencil mask exists, so
                // they appear even where no light reaches; the overlay only darkens them.
                this.DrawEntitiesInFogOfWar(gameTime, spriteBatch);
                spriteBatch.End();

            }

            if (DRAW_SHADOW_OVERLAY_TO_STENCIL)
            {
                // Fills the stencil from the shadow texture so the next batch can hide moving
                // entities where no light falls.
                DrawShadowOverlayToStencilBuffer(gameTime, spriteBatch);
            }

            if (DRAW_ENTITIES)
            {
                UpdateBasicEffectMatrix();
                // depthStencilStateTestMask limits entities, projectiles and in-world HUD to
                // pixels the stencil pass marked as lit. Shadows go first in the same deferred
                // batch, so they sit under the sprites.
                spriteBatch.Begin(SpriteSortMode.Deferred, null, null, depthStencilStateTestMask, null, worldSpaceBasicEffect);
                
                DrawEntityShadows(gameTime, spriteBatch);
                DrawEntities(gameTime, spriteBatch); 

                spriteBatch.End();

            }
            

            // The overlay multiplies everything drawn so far, entities included, by the combined
            // light.
            if (DRAW_SHADOW_OVERLAY)
            {
                // Draw shadow overlay on top of remaining entities
                // to get final render
                DrawShadowOverlay(spriteBatch);
            }

            if (DRAW_SHADOW_CASTER_RT)
            {
                // Wall and door silhouettes go over the darkened scene with alpha blending.
                DrawShadowCasterRT(spriteBatch);
            }
            
            if (DRAW_PARTICLES)
            {
                // Particles are drawn after the overlay, so the shadows do not darken them.
                effectsManager.DrawParticles(gameTime, spriteBatch, null, worldSpaceBasicEffect);
            }
            
            // Draw pulsating "regain health" effect around edges of screen
            this.effectsManager.DrawHealthWarning(spriteBatch);
            // Draw effects that show small amounts of information next to sources
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, worldSpaceBasicEffect);
            // Popups use the world-space effect, so they stay next to their sources as the camera
            // moves.
            this.effectsManager.DrawPopups(gameTime, spriteBatch);
            spriteBatch.End();

            // Draw HUD
            if (DRAW_HUD)
            {
                DrawHUD(gameTime, spriteBatch);
            }

            frameCount++;
        }

        void DrawShadowOverlayToStencilBuffer(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Clears only the stencil, setting it to 1 everywhere; color is left as drawn.
            spriteBatch.GraphicsDevice.Clear(ClearOptions.Stencil, Color.Transparent, 0, 1);

            alphaFX.World = Matrix.Identity;
            // The view shifts by the current camera shake, converted from meters to pixels. The
            // projection is rebuilt each call because DrawFlashlightShadow replaces it with the
            // screen-space one.
            alphaFX.View = Matrix.Identity * Matrix.CreateTranslation(this.effectsManager.GetCameraShake().X * Units.PixelsPerMeter, 
                                                                      this.effectsManager.GetCameraShake().Y * Units.PixelsPerMeter, 
                                                                      0);
            alphaFX.Projection = Matrix.CreateOrthographicOffCenter(0, 1280f, 720f, 0.0f, 0, 1.0f);

            spriteBatch.Begin(SpriteSortMode.Deferred, stencilBlendState, null, depthStencilStateCreateMask, null, alphaFX);
            // Multiplying by 0.5 halves alpha, but any lit pixel stays above zero, passes the
            // alpha test and raises its stencil from 1 to 2. Fully dark pixels stay at 1. Only
            // alpha is written, so the visible image does not change.
            spriteBatch.Draw(screenShadows, Vector2.Zero, Color.White * 0.5f);
            spriteBatch.End();
        }


        void DrawHUD(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // World-space HUD parts use the camera effect. The second Begin passes no effect, so
            // screen effects and the screen-space HUD draw in SpriteBatch's default pixel
            // coordinates.
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, worldSpaceBasicEffect);
            ScreenManager.Instance.HudManager.DrawWorldSpace(gameTime, spriteBatch);
            spriteBatch.End();
            spriteBatch.Begin();
            // Draw effect layers
            effectsManager.DrawScreenEffects(gameTime, spriteBatch);

            ScreenManager.Instance.HudManager.DrawScreenSpace(gameTime, spriteBatch);

            spriteBatch.End();
        }

        void DrawEntitiesInFogOfWar(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Drawn back to front: floors, floor decals, splats, walls, wall decals, then doors.
            foreach (var floorObject in visibleStaticFloorObjects)
            {
                floorObject.Draw(gameTime, spriteBatch, false);
            }
            if (DRAW_STATIC_FLOOR_DECALS)
            {
                // Draw static floor material
                effectsManager.DrawStaticFloorDecals(gameTime, spriteBatch);
            }
            if (DRAW_SPLATS)
            {
                // Draw splatters on top of floor decals and above the floor itself
                effectsManager.DrawSplats(gameTime, spriteBatch);
            }

            // Draw static map objects in fog of war
            foreach (var mapObject in visibleStaticMapObjects)
            {

                mapObject.Draw(gameTime, spriteBatch, false);
            }

            if (DRAW_STATIC_WALL_DECALS)
            {
                // Draw static wall material
                effectsManager.DrawStaticWallDecals(gameTime, spriteBatch);
            }


            // Draw static props
            foreach (var mapProp in visibleStaticProps)
            {
                mapProp.Draw(gameTime, spriteBatch, false);
            }
        }
        /// <summary>
        /// Render the shadow caster render target to the back buffer.
        /// </summary>
        /// <param name="spriteBatch">The SpriteBatch given by RenderManager.</param>
        private void DrawShadowCasterRT(SpriteBatch spriteBatch)
        {
            // Binds the back buffer target first, so it works whichever target was bound before.
            Singleton<RenderManager>.Instance.GraphicsDevice.SetRenderTarget(Singleton<RenderManager>.Instance.BackBufferRT);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            spriteBatch.Draw(shadowCasterProxyRT, Vector2.Zero, Color.White);
            spriteBatch.End();
        }

        private void DrawShadowOverlay(SpriteBatch spriteBatch)
        {
            // shadowsBlendState's BlendFactor sets how much of the scene remains where no light
            // falls.
            spriteBatch.Begin(SpriteSortMode.Deferred, shadowsBlendState);
            spriteBatch.Draw(screenShadows, Vector2.Zero, Color.White);
            spriteBatch.End();
        }

        /// <summary>
        /// Render visible entitites to the given SpriteBatch
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="spriteBatch"></param>
        private void DrawEntityShadows(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Runs inside the batch that DrawEntities shares, so it relies on an open batch that
            // uses the stencil test state.
            foreach (var currentEntity in visibleDynamicPhysicsObjects)
            {
                currentEntity.DrawShadow(gameTime, spriteBatch);
            }

        }


        /// <summary>
        /// Render visible entitites to the given SpriteBatch
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="spriteBatch"></param>
        private void DrawEntities(GameTime gameTime, SpriteBatch spriteBatch)
        {

            // Draw visible, dynamic entities
            foreach (var currentEntity in visibleDynamicPhysicsObjects)
            {
                // Objects arrive sorted by UpdateVisibleEntities, so in this deferred batch lower
                // ones overlap upper ones.
                currentEntity.Draw(gameTime, spriteBatch);
            }

            // Projectiles are drawn after all entities, so they appear on top of them.
            projectileManager.Draw(gameTime, spriteBatch);

            // Draw after the dynamic objects but before we combine shadows for combination
            // to draw "stat boxes" behind shadow overlay
            ScreenManager.Instance.HudManager.DrawInWorld(gameTime, spriteBatch);
        }

        private void DrawVisibleShadowCasters(GameTime gameTime, SpriteBatch spriteBatch)
        {
            DrawShadowCastersToRenderTarget(gameTime, spriteBatch);
            // Unbinds the proxy target so Draw can read it as a texture later.
            Singleton<RenderManager>.Instance.GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Draws the light areas together via shadow textures. Shadows are "black in color" and
        /// combined for bit-level drawing to the overall scene when drawn to the screen.
        /// </summary>
        /// <param name="spriteBatch">The SpriteBatch given by RenderManager.</param>
        private void CombineShadows(SpriteBatch spriteBatch)
        {
            // Player and map lights are merged together; in night mode, the flashlight is drawn
            // into the same texture first.
            CreateShadowsTexture(spriteBatch, this.lightAreas);
        }

        private void DrawAllLightAreas(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Light positions are set here, at draw time, so they follow the player's position as
            // of this frame's update.
            this.playerLightArea.LightPosition = thePlayer.Position;
            if (NightMode)
            {
                // The flashlight sits ahead of the player, offset along LastAimingVector scaled by
                // the player's Radius.
                this.flashlightLightArea.LightPosition = thePlayer.Position + (thePlayer.LastAimingVector * this.thePlayer.Radius);
            }

            foreach (var lightArea in this.lightAreas)
            {
                // Player and map lights all share the player resolver; the flashlight is not in
                // lightAreas and goes through its own resolver below.
                DrawLightAreaToRenderTarget(gameTime, spriteBatch, lightArea, this.playerShadowMapResolver);
            }
            
            if (NightMode)
            {
                DrawLightAreaToRenderTarget(gameTime, spriteBatch, this.flashlightLightArea, this.flashlightShadowMapResolver);
            }
        }

        private void DrawShadowCastersToRenderTarget(GameTime gameTime, SpriteBatch spriteBatch)
        {
            UpdateBasicEffectMatrix();
            // Cleared to transparent so that only silhouettes carry alpha when this target is
            // blended over the scene.
            Singleton<RenderManager>.Instance.GraphicsDevice.SetRenderTarget(this.shadowCasterProxyRT);
            spriteBatch.GraphicsDevice.Clear(Color.Transparent);
            // Texture sort mode groups sprites by texture instead of keeping call order, so
            // silhouettes here are not layered by position.
            spriteBatch.Begin(SpriteSortMode.Texture, null, null, null, null,
                                worldSpaceBasicEffect);
            
            // Uses the normal-range wall and door lists, not the extended caster list, so only
            // objects inside the draw box get a silhouette.
            foreach (var shadowCaster in this.visibleStaticMapObjects)
            {
                // Every physics entity that casts shadows should be an IShadowCaster
                if (shadowCaster is IShadowCaster)
                {
                    ((IShadowCaster)shadowCaster).DrawSilhouetteColor(gameTime, spriteBatch, false);
                }
            }

            foreach (var shadowCaster in this.visibleStaticProps)
            {
                // Every physics entity that casts shadows should be an IShadowCaster
                if (shadowCaster is IShadowCaster)
                {
                    ((IShadowCaster)shadowCaster).DrawSilhouetteColor(gameTime, spriteBatch, false);
                }
            }

            


            spriteBatch.End();
        }

        /// <summary>
        /// Create a texture that is "blank", i.e., it's definition
        /// of shadows is just a white screen - all black shadows go
        /// to white. Used in showing off a well-light environment.
        /// </summary>
        private void CreateBlankShadowTexture()
        {
            Singleton<RenderManager>.Instance.GraphicsDevice.SetRenderTarget(screenShadows);
            // Clears color to white and stencil to 0.
            Singleton<RenderManager>.Instance.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.Stencil, Color.White, 0, 0);
        }



        /// <summary>
        /// Create a texture that represents the relative brightness at each pixel of a given LightMap. Combine all the lightmaps together.
        /// </summary>
        /// <param name="spriteBatch">The current SpriteBatch to draw.</param>
        /// <param name="lightAreas">The list of LightMaps to be drawn together.</param>
        private void CreateShadowsTexture(SpriteBatch spriteBatch, List<LightArea> lightAreas)
        {
            // Screen-space matrices come from the camera, plus the shake offset converted to
            // pixels, so the light textures line up with the shaken scene.
            this.screenSpaceBasicEffect.Projection = Singleton<SceneManager>.Instance.CameraMan.GetProjectionMatrixInScreenSpace();
            this.screenSpaceBasicEffect.View = Singleton<SceneManager>.Instance.CameraMan.GetViewMatrixInScreenSpace() * 
                                                Matrix.CreateTranslation(this.effectsManager.GetCameraShake().X * Units.PixelsPerMeter, 
                                                                        this.effectsManager.GetCameraShake().Y * Units.PixelsPerMeter, 0);

            
            Singleton<RenderManager>.Instance.GraphicsDevice.SetRenderTarget(this.screenShadows);
            // Clears color to transparent and stencil to 0; DrawFlashlightShadow counts up from
            // that zero stencil.
            Singleton<RenderManager>.Instance.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.Stencil, Color.Transparent, 0, 0);


            // Draw flashlight shdow overlay stil
            if (NightMode)
            {
                // The flashlight goes in first, before the other lights are added on top with the
                // combine blend state.
                DrawFlashlightShadow(spriteBatch);
                
            }

            // Draw. For each light, draw it to the combined scene texture
            spriteBatch.Begin(SpriteSortMode.Deferred, combineShadowsBlendState, null, null, null, screenSpaceBasicEffect);
            
            foreach (var lightArea in lightAreas)
            {
                // Each light's target is centred on its light: light position in pixels minus half
                // the area size. Example: with 32 pixels per meter, a light at (10, 5) meters with
                // a 256 area lands at (320−128, 160−128) = (192, 32).
                var lightPosition = lightArea.LightPosition * Units.PixelsPerMeter;
                // FLASHLIGHT_BRIGHTNESS scales every light area here, not only the flashlight.
                spriteBatch.Draw(lightArea.RenderTarget, lightPosition - lightArea.LightAreaSize * 0.5f, Color.White * FLASHLIGHT_BRIGHTNESS);
            }
            
            spriteBatch.End();
        }


        /// <summary>
        /// Draws the flashlight cone and its light area into the shadow texture.
        /// </summary>
        /// <param name="spriteBatch"></param>
        private void DrawFlashlightShadow(SpriteBatch spriteBatch)
        {
            // Runs inside CreateShadowsTexture, right after screenShadows is cleared with stencil
            // 0.
            var lightPosition = this.flashlightLightArea.LightPosition * Units.PixelsPerMeter;
            var lightColor = Color.White;

            var flashlightSourceRect = this.flashlightSpriteSheet.SourceRectangle(this.flashlightSpriteSheetIndex);
            var flashlightDrawScale = new Vector2(1.3f);

            // Atan2 of the aim vector gives the rotation that turns the cone's x axis along the
            // aim.
            var flashLightRotation = (float)Math.Atan2(thePlayer.LastAimingVector.Y, thePlayer.LastAimingVector.X);

            // alphaFX takes the screen-space matrices, so the cone and the light area share one
            // coordinate system.
            alphaFX.Projection = screenSpaceBasicEffect.Projection;
            alphaFX.View = screenSpaceBasicEffect.View;
            // The mask state raises the stencil once for every pixel of each draw that survives
            // the alpha test.
            spriteBatch.Begin(SpriteSortMode.Deferred, combineShadowsBlendState, null, depthStencilStateCreateMask, null, alphaFX);
            
            // The cone sprite lifts every pixel it covers with alpha to stencil 1.
            spriteBatch.Draw(this.flashlightSpriteSheet.Texture, lightPosition, this.flashlightSpriteSheet.SourceRectangle(this.flashlightSpriteSheetIndex), lightColor, 
                                        flashLightRotation, this.flashLightTextureOrigin, flashlightDrawScale, SpriteEffects.None, 0);

            // The tinted flashlight light area is drawn in the same mask pass, lifting pixels to 2
            // where it overlaps the cone and has alpha.
            var drawVec = new Color(255, 253, 204) * FLASHLIGHT_BRIGHTNESS;
            
            // Compensation for "cookie cutter" shadow effect to give flashlight depth when firing into a wall
            spriteBatch.Draw(this.flashlightLightArea.RenderTarget, lightPosition - flashlightLightArea.LightAreaSize * 0.5f, 
                                                                    drawVec);
            spriteBatch.End();

            // Clears color only; the stencil built above stays.
            Singleton<RenderManager>.Instance.GraphicsDevice.Clear(ClearOptions.Target, Color.Transparent, 0, 0);


            // With reference 2, the additive draw shows flashlight light only where cone and light
            // area both covered the pixel, so light outside the cone is cut away. Example: a pixel
            // under only the cone holds 1 and fails; one under both holds 2 and passes.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, depthStencilStateTestMask, null, screenSpaceBasicEffect);
            spriteBatch.Draw(this.flashlightLightArea.RenderTarget, lightPosition - flashlightLightArea.LightAreaSize * 0.5f,
                                                                    drawVec);
            spriteBatch.End();

        }

        /// <summary>
        /// Draw a light area into the specified render target based on visible entities for next
        /// call of CombineShadows().
        /// </summary>
        /// <param name="gameTime">Specified GameTime of frame.</param>
        /// <param name="spriteBatch">Used SpriteBatch for drawing.</param>
        /// <param name="lightArea">Used LightMap.</param>
        /// <param name="shadowMapResolver">Used shadowMapResolver.</param>
        private void DrawLightAreaToRenderTarget(GameTime gameTime, SpriteBatch spriteBatch, LightArea lightArea, ShadowmapResolver shadowMapResolver)
        {
            // Silhouettes are drawn into the area's own target. ResolveShadows then reads and
            // writes that same target around LightPosition, so the silhouettes must be finished
            // first.
            lightArea.BeginDrawingShadowCasters(true);
            DrawShadowCasters(gameTime, spriteBatch, lightArea);
            lightArea.EndDrawingShadowCasters();
            shadowMapResolver.ResolveShadows(lightArea.RenderTarget, lightArea.RenderTarget, lightArea.LightPosition);
            
        }

        private void UpdateBasicEffectMatrix()
        {
            CameraMan camera = Singleton<SceneManager>.Instance.CameraMan;
            // Camera position and shake are applied in world units here, while the screen-space
            // paths multiply the shake by PixelsPerMeter.
            Matrix view = (Matrix.CreateTranslation(-camera.Position.X, -camera.Position.Y, 0) * Matrix.CreateTranslation(this.effectsManager.GetCameraShake().X, this.effectsManager.GetCameraShake().Y, 0));
            Matrix proj = Singleton<SceneManager>.Instance.CameraMan.GetProjectionMatrix();

            this.worldSpaceBasicEffect.View = view;
            this.worldSpaceBasicEffect.Projection = proj;
        }

        public void DrawShadowCasters(GameTime gameTime, SpriteBatch spriteBatch, LightArea lightArea)
        {
            // Orthographic view centered in local light space
            Matrix projection = Matrix.CreateOrthographicOffCenter(-lightArea.RenderTarget.Width * Units.MetersPerPixel * 0.5f, lightArea.RenderTarget.Width * Units.MetersPerPixel * 0.5f,
                lightArea.RenderTarget.Height * Units.MetersPerPixel * 0.5f, -lightArea.RenderTarget.Height * Units.MetersPerPixel * 0.5f, 0, 1);

            // World view translated to the light area position
            this.worldSpaceBasicEffect.Projection = projection;
            // The projection spans the target's size in meters centred on zero, with top and
            // bottom swapped so y grows downward. Translating by the negative light position puts
            // the light at the centre. Example: a 512 pixel target at 1/32 meter per pixel covers
            // 16 meters, 8 each side of the light.
            this.worldSpaceBasicEffect.View = Matrix.CreateTranslation(new Vector3(-lightArea.LightPosition, 0));
            spriteBatch.Begin(SpriteSortMode.Texture, null, null, null, null,
                                worldSpaceBasicEffect);

            // Uses the extended-range list, so walls just off screen still cast shadows into the
            // visible area.
            foreach (var shadowCaster in this.visibleShadowCastersInExtendedRange)
            {
                // Every physics entity that casts shadows should be an IShadowCaster
                if (shadowCaster is IShadowCaster)
                {
                    ((IShadowCaster)shadowCaster).DrawSilhouette(gameTime, spriteBatch);
                }
            }

            spriteBatch.End();
        }

        #endregion


        /// <summary>
        /// Gets the nearest prop that is activatable to the specified point in the world
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public Prop GetNearestProp(Vector2 position)
        {
            Prop nearestProp = null;
            // Construct the WCC (ignore AABB) to execute the physics query and
            // fetch all potentially collided bodies into the AABB defined by the WCC
            nearbyProps.Clear();
            // Searches a 4.4 by 4.4 meter box centred on position.
            Vector2 cullZoneHalfSize = new Vector2(2.2f);
            AABB mapRect;
            mapRect.LowerBound = position - cullZoneHalfSize;
            mapRect.UpperBound = position + cullZoneHalfSize;
            world.QueryAABB(getNearestPropCallback, ref mapRect);

            // The sorter measures squared distance from the current scene's player, not from
            // position; the two orders match only when position is the player's.
            nearbyProps.Sort(propSorter);
            if (nearbyProps.Count > 0)
            {
                // Returns null when no activatable prop lies in the box.
                nearestProp = nearbyProps[0];
            }

            return nearestProp;
        }

        protected bool GetNearestPropCallback(Fixture fixture)
        {
            if(fixture.UserData is Prop)
            {
                // Pickups are excluded even though they are props, as are props not marked
                // Activatable.
                if (!(fixture.UserData is AbstractPickup) && ((Prop)fixture.UserData).Activatable)
                {
                    nearbyProps.Add((Prop)fixture.UserData);
                }
            }
            
            return true;
        }
        #region Other functions

        internal List<ItemPickup> GetNearbyPickups()
        {
            // Passes the player's position and a range of 15 on each axis; the pickup manager
            // decides how the range is applied.
            return this.pickupManager.GetNearbyPickups(this.thePlayer.Position, new Vector2(15));
        }

        public class PhysicsObjectSorter : IComparer<PhysicsObject>
        {
            public int Compare(PhysicsObject x, PhysicsObject y)
            {
                // Compares Y plus SortValue, the same key UpdateVisibleEntities uses for draw
                // order.
                return (x.Fixture.Body.Position.Y + x.SortValue).CompareTo(y.Fixture.Body.Position.Y + y.SortValue);
            }
        }

        public class PropDistanceToPlayerSorter : IComparer<Prop>
        {
            public int Compare(Prop x, Prop y)
            {
                float xMag, yMag;

                // Reads the player through SceneManager's current scene, so distances refer to
                // whichever scene is current.
                Vector2 xVec = (x.Fixture.Body.Position - Singleton<SceneManager>.Instance.CurrentScene.Player.Position);
                xMag = xVec.LengthSquared();

                Vector2 yVec = (y.Fixture.Body.Position - Singleton<SceneManager>.Instance.CurrentScene.Player.Position);
                yMag = yVec.LengthSquared();

                // Squared lengths keep the same order as distances without taking a square root.
                return xMag.CompareTo(yMag);
            }
        }
        #endregion
    }
}
