/*
 * The data tables in 003_ZomGame/Content/data build with mgcb (XmlImporter + PassThroughProcessor,
 * /reference ZomDataTypes) and load through the game's own loaders (SceneManager, LootManager,
 * MonsterManager) with every name the code looks up; every sprite name the code and the data use is
 * listed in its sprite sheet's .sheet file. Needs the local tool (dotnet tool restore).
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using ZomDataTypes;
using ZomLib;
using ZomLib.Items;
using ZomLib.Monsters;

namespace ZomTests.Content
{
    /// <summary>
    /// One instance is shared by every test in ContentDataTests. It builds the XML data tables once
    /// into a fresh folder, serves them through a ContentManager, and on Dispose unloads that
    /// manager and deletes the folder.
    /// </summary>
    public class ContentDataFixture : IDisposable
    {
        public readonly string Root, ContentDir, BuiltDir;
        public readonly ContentManager Content;

        public ContentDataFixture()
        {
            // The search starts from the output folder, then falls back to this source file's
            // path. If neither has an ancestor holding 003_ZomGame, construction throws and no
            // test in the class runs.
            Root = FindRoot(AppContext.BaseDirectory) ?? FindRoot(SourceFile()) ?? throw new DirectoryNotFoundException("repository root");
            ContentDir = Path.Combine(Root, "003_ZomGame", "Content");
            // Under the test's output folder: the game's asset names use '\\', which MonoGame turns into '/'
            // only for a root directory relative to it (TitleContainer), as the game's "Content" is.
            string builtName = "content_" + Guid.NewGuid().ToString("N");
            // The GUID suffix gives each fixture its own folder, so a folder left behind by an
            // earlier run is never built into or loaded from.
            BuiltDir = Path.Combine(AppContext.BaseDirectory, builtName);

            // Only the data tables: they need nothing but ZomDataTypes, which sits beside the tests.
            var lines = new List<string> { "/platform:DesktopGL", "/reference:" + Path.Combine(AppContext.BaseDirectory, "ZomDataTypes.dll") };
            // Each XML file under data, at any depth, gets its own importer, processor and build
            // line. The importer and processor lines come first because mgcb applies them to the
            // builds after them. The text after ';' names the output from the path relative to
            // Content, with '/' separators, so Content/data/table/weapons.xml becomes
            // data/table/weapons, the name the tests load as data\table\weapons.
            foreach (var xml in Directory.GetFiles(Path.Combine(ContentDir, "data"), "*.xml", SearchOption.AllDirectories))
                lines.AddRange(new[] { "/importer:XmlImporter", "/processor:PassThroughProcessor",
                    "/build:" + xml + ";" + Path.GetRelativePath(ContentDir, xml).Replace('\\', '/') });
            // The response file is written inside BuiltDir, so the folder has to exist first.
            Directory.CreateDirectory(BuiltDir);
            var mgcb = Path.Combine(BuiltDir, "data.mgcb");
            File.WriteAllLines(mgcb, lines);

            // Running from Root is what lets "dotnet mgcb" find the local tool restored there. The
            // built .xnb files go to BuiltDir/bin, and mgcb's intermediate files go to
            // BuiltDir/obj.
            var psi = new ProcessStartInfo("dotnet", $"mgcb /@:\"{mgcb}\" /outputDir:\"{Path.Combine(BuiltDir, "bin")}\" /intermediateDir:\"{Path.Combine(BuiltDir, "obj")}\"")
            { WorkingDirectory = Root, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var p = Process.Start(psi))
            {
                // Both streams are collected only so they can go into the exception message when
                // mgcb exits with a non-zero code.
                string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new Exception("mgcb failed:\n" + output);
            }

            var services = new GameServiceContainer();
            services.AddService(typeof(IGraphicsDeviceService), new NoGraphics());
            // The root is relative (content_<guid>/bin) and resolves against the test output
            // folder. The service provider holds only the graphics service.
            Content = new ContentManager(services, builtName + "/bin");
        }

        /// <summary>
        /// Loaded assets are released before their folder is removed recursively.
        /// </summary>
        public void Dispose()
        {
            Content.Unload();
            Directory.Delete(BuiltDir, true);
        }

        /// <summary>
        /// CallerFilePath fills the default with this source file's compile-time path, so a call
        /// with no argument returns it.
        /// </summary>
        private static string SourceFile([System.Runtime.CompilerServices.CallerFilePath] string path = "") { return path; }

        // From the test's output folder, or (with --artifacts-path outside the tree) from this source file.
        private static string FindRoot(string start)
        {
            var dir = new DirectoryInfo(start);
            // Walks up one parent at a time until a folder contains 003_ZomGame. Past the
            // filesystem root, dir becomes null and the method returns null rather than throwing.
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "003_ZomGame")))
                dir = dir.Parent;
            return dir?.FullName;
        }

        /// <summary>
        /// A minimal IServiceProvider. Adding the same type twice keeps the later object, and an
        /// unregistered type gives null.
        /// </summary>
        private class GameServiceContainer : IServiceProvider
        {
            private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
            public void AddService(Type t, object o) { services[t] = o; }
            public object GetService(Type t) { return services.TryGetValue(t, out var o) ? o : null; }
        }

        /// <summary>Data assets need no GraphicsDevice; the ContentManager only asks for the service.</summary>
        private class NoGraphics : IGraphicsDeviceService
        {
            public GraphicsDevice GraphicsDevice => null;
#pragma warning disable CS0067
            /// <summary>
            /// Nothing raises these events, hence the CS0067 suppression around them.
            /// </summary>
            public event EventHandler<EventArgs> DeviceCreated, DeviceDisposing, DeviceReset, DeviceResetting;
#pragma warning restore CS0067
        }

        /// <summary>
        /// Collects sprite names the way the importer lists them: trimmed lines that are not blank
        /// and do not start with '#', keeping the first space-separated word. For example, "  hand
        /// 64 32 clear" yields "hand".
        /// </summary>
        public HashSet<string> Sheet(string relative)
        {
            return new HashSet<string>(File.ReadAllLines(Path.Combine(ContentDir, relative))
                .Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).Select(l => l.Split(' ')[0]));
        }
    }

    /// <summary>
    /// xUnit builds ContentDataFixture once and passes the same instance to each test's
    /// constructor.
    /// </summary>
    public class ContentDataTests : IClassFixture<ContentDataFixture>
    {
        private readonly ContentDataFixture f;
        public ContentDataTests(ContentDataFixture fixture) { f = fixture; }

        /// <summary>
        /// These properties call Load on every read. MonoGame's ContentManager caches assets by
        /// name, so later reads return the object loaded first.
        /// </summary>
        private List<WeaponTemplate> Weapons => f.Content.Load<List<WeaponTemplate>>(@"data\table\weapons");
        private List<MonsterTemplate> Monsters => f.Content.Load<List<MonsterTemplate>>(@"data\table\monsters");
        private Dictionary<int, LevelDistribution> Levels => f.Content.Load<Dictionary<int, LevelDistribution>>(@"data\table\levelDistribution");

        [Fact]
        public void SceneManagerLoadsEveryFloorAndTable()
        {
            // Only needs to finish without throwing: every table SceneManager loads must exist in
            // the built output under the name it asks for.
            var sm = new SceneManager();
            sm.LoadContent(f.Content, false);
            var levels = Levels;
            // Checks floors 0 through NUM_FLOORS - 2, the last of which must carry
            // FinalBossLevelScript according to the asserts after the loop.
            for (int floor = 0; floor <= SceneManager.NUM_FLOORS - 2; floor++)
            {
                Assert.True(levels.ContainsKey(floor), "floor " + floor);
                var d = levels[floor];
                // The loader is named by string and looked up by reflection, so a typo only shows
                // up here. GetMethod with just a name finds public methods and throws if the name
                // is overloaded.
                Assert.NotNull(typeof(ZomLib.Level.MapLoaderUtil).GetMethod(d.MapLoaderFunctionName));
                var mapFile = Path.Combine(f.ContentDir, "data", "map", d.RoomTemplateFileName);
                Assert.True(File.Exists(mapFile), d.RoomTemplateFileName);
                // A script is optional. When one is named, it must be a type in
                // ZomLib.Level.Scripts inside the assembly that holds SceneManager.
                if (!string.IsNullOrEmpty(d.LevelScriptName))
                    Assert.NotNull(typeof(SceneManager).Assembly.GetType("ZomLib.Level.Scripts." + d.LevelScriptName));
                if (d.MapLoaderFunctionName != "LoadMap")
                    continue;
                // A hand-made map is walled in: no walkable cell touches the outside, so the player
                // cannot walk off it (a down stair the script removes may sit on the edge).
                var rows = File.ReadAllLines(mapFile);
                // Any position off the grid reads as ' ', including past the end of a row shorter
                // than its neighbours. A ragged edge therefore counts as open.
                Func<int, int, char> at = (x, y) => y >= 0 && y < rows.Length && x >= 0 && x < rows[y].Length ? rows[y][x] : ' ';
                // 'W', ' ' and '>' are exempt, and any other character must have no ' ' among its
                // four neighbours. For example, a non-exempt character at x = 0 fails, because
                // at(-1, y) is ' '.
                for (int y = 0; y < rows.Length; y++)
                    for (int x = 0; x < rows[y].Length; x++)
                        if (!"W >".Contains(at(x, y)))
                            Assert.False(at(x - 1, y) == ' ' || at(x + 1, y) == ' ' || at(x, y - 1) == ' ' || at(x, y + 1) == ' ',
                                d.RoomTemplateFileName + " opens to the outside at " + x + "," + y);
            }
            Assert.Equal("TutorialLevelScript", levels[0].LevelScriptName);
            Assert.Equal("FinalBossLevelScript", levels[SceneManager.NUM_FLOORS - 2].LevelScriptName);
            // The remaining tables only have to load; their contents are not checked further.
            Assert.NotEmpty(f.Content.Load<List<string>>(@"data\misc\loadingScreenStrings"));
            f.Content.Load<Dictionary<int, List<ComputerMessage>>>(@"data\misc\messages");
            f.Content.Load<Dictionary<ThemeEnum, List<StaticDecalDefinition>>>(@"data\table\staticDecals");
        }

        [Fact]
        public void LootManagerHasTheWeaponsAndTreasureClassesTheCodeNames()
        {
            var loot = new LootManager();
            loot.LoadContent(f.Content);
            // A fixed seed makes every weapon roll repeat from run to run.
            var rand = new Random(1);
            // These names are passed to CreatePlayerWeapon as literals in the game code, so each
            // must resolve to a weapon.
            foreach (var name in new[] { "Pistol", "Shotgun", "Bat", "Basic Pistol", "Basic Bat", "Low-Quality Shotgun", "Basic Shotgun" })
                Assert.NotNull(loot.CreatePlayerWeapon(name, rand));
            foreach (var m in Monsters)
                Assert.NotNull(loot.CreateMonsterWeapon(m.WeaponName, rand));
            // GunWeapon aims within Spread radians: each cone is narrower than a quarter turn.
            Assert.All(Weapons, w => Assert.InRange(w.SpreadMax, w.SpreadMin, (float)Math.PI / 2));

            var tcs = f.Content.Load<List<TreasureClass>>(@"data\table\treasureClasses");
            var ammo = tcs.Single(t => t.Name == "Ammo 3");
            // Ammo 3 must always drop something.
            Assert.Equal(0, ammo.ChanceNoDrop);
            foreach (var t in tcs)
                Assert.Equal(t.ChanceNoDrop + t.Items.Values.Sum(), t.TotalProbability);
            var tcNames = new HashSet<string>(tcs.Select(t => t.Name));
            foreach (var m in Monsters)
            {
                Assert.NotNull(m.TreasureClass);
                Assert.NotNull(m.ChampionTreasureClass);
                // An empty name is allowed and means no treasure class; any other name must match
                // a loaded class.
                Assert.True(m.TreasureClass == "" || tcNames.Contains(m.TreasureClass), m.TreasureClass);
            }
        }

        [Fact]
        public void MonsterManagerResolvesEveryFloorsMonsters()
        {
            var monsters = Monsters;
            foreach (var name in new[] { "Undead Corpse", "Dr. Odious", "Skeleton Archer", "Bone Terror", "Rocket Turret", "Advanced Turret",
                                         "Vanguard", "Nibbler", "Devastator Prime", "Zoombie", "Fairy", "Turret" })
                Assert.Contains(monsters, m => m.Name == name);
            Assert.Equal(MonsterTemplate.MonsterTypeEnum.DrOdious, monsters.Single(m => m.Name == "Dr. Odious").MonsterType);
            // Each value of the enum must be used by at least one monster.
            foreach (var type in Enum.GetValues<MonsterTemplate.MonsterTypeEnum>())
                Assert.Contains(monsters, m => m.MonsterType == type);
            foreach (var m in monsters)
            {
                // Base cost, mass and both radii must all be positive; the message names the
                // failing monster.
                Assert.True(m.BaseCost > 0 && m.Mass > 0 && m.SizeRadius > 0 && m.RenderSizeRadius > 0, m.Name);
                Assert.NotNull(m.Attributes);
            }
            foreach (var kv in Levels)
            {
                // Each floor's distribution gets a fresh manager. After LoadContent, every boss
                // entry must have its template resolved.
                var mm = new MonsterManager();
                mm.LoadContent(f.Content, kv.Value);
                Assert.All(kv.Value.BossTemplates, b => Assert.NotNull(b.Template));
            }
        }

        [Fact]
        public void SpriteSheetsHoldEveryNameTheCodeAndDataLookUp()
        {
            var screen = f.Sheet("texture/screen/screenSpriteSheet.sheet");
            var hud = f.Sheet("texture/hud/hudSpritesheet.sheet");
            var main = f.Sheet("texture/spritesheet.sheet");
            var player = f.Sheet("texture/monster/playerSpriteSheet.sheet");
            var monster = f.Sheet("texture/monster/monsterSpriteSheet.sheet");
            var tiles = f.Sheet("texture/level/tiles.sheet");
            var props = f.Sheet("texture/level/props.sheet");

            // xUnit's Superset takes the required names first and the sheet second, so the sheet
            // may list more names but must include each one here.
            Assert.Superset(new HashSet<string> { "blank", "studio_logo_credits", "title_logo", "dr_odious_no_hand", "hand", "controls_image",
                "keyboardEnter", "keyboardEscape", "keyboardDelete", "xboxControllerButtonA", "xboxControllerButtonB", "xboxControllerButtonX", "xboxControllerButtonY" }, screen);
            Assert.Superset(new HashSet<string> { "arrow_up", "arrow_down", "dr_odious_head_0", "dr_odious_head_1", "blank", "crosshair", "health_icon", "ammo_icon",
                "xboxControllerBack", "xboxControllerButtonY", "xboxControllerButtonX", "xboxControllerButtonA", "button_plus" }, hud);
            Assert.Superset(new HashSet<string> { "splat", "player_minimap_icon", "tracer", "tracer2", "tracer3", "tracer4", "item_pammo_64_64", "item_sammo_64_64",
                "item_health_64_64", "shadow", "projectile_razor", "shield", "flashlight_narrow_512_512" }, main);
            Assert.Superset(new HashSet<string> { "player_side", "player_front_idle_2", "player_back_5", "player_corpse", "arm_shotgun_side", "arm_pistol",
                "muzzle_1", "muzzle_2", "muzzle_3", "shadow" }, player);
            Assert.Superset(new HashSet<string> { "shadow", "champion_halo" }, monster);
            Assert.Superset(new HashSet<string> { "floor_tile_2", "blank", "cornerNone", "cornerNESW", "cornerNESW_sil" }, tiles);
            Assert.Superset(new HashSet<string> { "door_horz_closed_sil", "door_vert_open", "stair_up_64_64", "stair_down_64_64_icon", "shadow", "chest_closed_64_64",
                "ammo_chest_open_64_64", "super_chest_closed_64_64", "barrel", "crate", "crate_corpse", "floor_spike_up", "computer", "escape_trigger" }, props);

            // Each weapon field is checked against the sheet it is drawn from: the item texture
            // and projectile in the main sheet, the melee sprite and the three arm sprites in the
            // player sheet.
            foreach (var w in Weapons)
            {
                Assert.Contains(w.TextureName, main);
                Assert.Contains(w.ProjectileSpriteName, main);
                Assert.Contains(w.MeleeSpriteName, player);
                foreach (var arm in new[] { w.ArmSideSpriteName, w.ArmFrontSpriteName, w.ArmBackSpriteName })
                    Assert.Contains(arm, player);
            }
            // The idle, attack and cooldown sprite names of each monster must all be in the
            // monster sheet.
            foreach (var m in Monsters)
                foreach (var s in new[] { m.SpriteSheetIndexName, m.AttackSpriteSheetIndexName, m.CooldownSpriteSheetIndexName })
                    Assert.Contains(s, monster);
            foreach (var p in new[] { "ExplosionSettings", "BloodSettings", "DebrisSettings", "ExplosionSmokeSettings", "VomitSettings", "LaserSettings",
                                      "ShowerSettings", "ChampionSettings", "GibSettings", "DoctorSettings" })
            {
                // Each settings file is loaded by its name under data\particle, so a misspelt
                // entry in the list fails here.
                var s = f.Content.Load<ParticleSystemSettings>(@"data\particle\" + p);
                Assert.NotEmpty(s.TextureFilenames);
                // Drawn in world space, so sizes are metres: a particle fits in a 6 m map cell.
                Assert.InRange(s.MaxSize, s.MinSize, 6f);
                // DoctorSettings takes its textures from the screen sheet; every other effect
                // takes them from the main sheet.
                Assert.All(s.TextureFilenames, t => Assert.Contains(t, p == "DoctorSettings" ? screen : main));
            }
        }
    }
}
