/*
 * The generated XACT placeholders (003_ZomGame/Content/audio, written by make_xact.py) load in
 * MonoGame and hold every cue name the ZomLib code plays as a string literal. Needs an audio
 * device; CI runs with ALSOFT_DRIVERS=null (OpenAL's null output).
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace ZomTests.Audio
{
    public class XactContentTests : IDisposable
    {
        private static readonly string Root = FindRoot();
        private static readonly string AudioDir = Path.Combine(Root, "003_ZomGame", "Content", "audio");

        // The XACT constructors open files through TitleContainer, which wants a path relative to
        // the test's output folder, so the three files are copied next to it.
        private readonly string copyDir = "xact_" + Guid.NewGuid().ToString("N");
        private readonly AudioEngine engine;
        private readonly SoundBank soundBank;
        private readonly WaveBank waveBank;

        public XactContentTests()
        {
            var dest = Path.Combine(AppContext.BaseDirectory, copyDir);
            Directory.CreateDirectory(dest);
            foreach (var f in new[] { "zomAudio.xgs", "sb.xsb", "wb.xwb" })
                File.Copy(Path.Combine(AudioDir, f), Path.Combine(dest, f));
            engine = new AudioEngine(copyDir + "\\zomAudio.xgs");
            soundBank = new SoundBank(engine, copyDir + "\\sb.xsb");
            waveBank = new WaveBank(engine, copyDir + "\\wb.xwb");
        }

        public void Dispose()
        {
            waveBank.Dispose();
            soundBank.Dispose();
            engine.Dispose();
            Directory.Delete(Path.Combine(AppContext.BaseDirectory, copyDir), true);
        }

        // From this source file, so it holds with an artifacts folder outside the tree too.
        private static string FindRoot([System.Runtime.CompilerServices.CallerFilePath] string source = "")
        {
            var dir = new DirectoryInfo(Path.GetDirectoryName(source));
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "003_ZomGame")))
                dir = dir.Parent;
            return dir?.FullName ?? throw new DirectoryNotFoundException("repository root");
        }

        [Fact]
        public void EveryCueLiteralInTheCodeIsInTheSoundBank()
        {
            var call = new Regex(@"(PlayCue|PlayMusic|GetCue)\(\s*""([^""]+)""");
            var list = new Regex(@"""(music_[a-z0-9_]+|[a-z]+_hit|hit_[a-z]+)""|CueName\s*=\s*""([^""]+)""");
            var names = Directory.GetFiles(Path.Combine(Root, "001_ZomLib", "src"), "*.cs", SearchOption.AllDirectories)
                .Select(File.ReadAllText)
                .SelectMany(text => call.Matches(text).Select(m => m.Groups[2].Value)
                    .Concat(list.Matches(text).Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value)))
                .Distinct().ToList();
            Assert.Contains("menu_nav", names);
            Assert.Contains("music_boss_tense", names);
            foreach (var name in names)
                soundBank.GetCue(name).Dispose();
        }
    }
}
