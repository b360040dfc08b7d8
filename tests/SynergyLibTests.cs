/*
 * Checks two helpers outside the audio front: the angle difference behind the dial, and that every
 * sample name listed in the tab panel's source loads as PCM. RepoFile finds files by walking up
 * from the test binaries to the folder that holds the solution file, so the tests read the source
 * tree directly.
 */
using System.IO;
using System.Text.RegularExpressions;
using ScheduledXAudio2;
using SharpDX.Multimedia;
using SynergyLib.SMath;
using Xunit;

namespace Tests
{
    public class SynergyLibTests
    {
        internal static string RepoFile(string path)
        {
            DirectoryInfo dir = new DirectoryInfo(System.AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "DrumMachine.slnx"))) dir = dir.Parent;
            return Path.Combine(dir.FullName, path);
        }

        [Fact]
        public void DeltaPointsFromTheSecondAngleToTheFirstTheShortWayRound()
        {
            // The dial's spring pushes against this sign: an angle past its target gives a
            // positive delta.
            Assert.Equal(20, Trig.CalculateDelta(50, 30));
            Assert.Equal(-20, Trig.CalculateDelta(30, 50));
            // Across 0/360.
            Assert.Equal(20, Trig.CalculateDelta(10, 350));
            Assert.Equal(-20, Trig.CalculateDelta(350, 10));
            // -350 - 0 = -350, which wraps to +10.
            Assert.Equal(10, Trig.CalculateDelta(-350, 0));
            // The half turn is +180, from either side.
            Assert.Equal(180, Trig.CalculateDelta(180, 0));
            Assert.Equal(180, Trig.CalculateDelta(0, 180));
            // 181 - 0 = 181 is just past the half turn, so it wraps to 181 - 360 = -179.
            Assert.Equal(-179, Trig.CalculateDelta(181, 0));
        }

        [Fact]
        public void EveryIncludedSampleHasAPlaceholderThatLoads()
        {
            string source = File.ReadAllText(RepoFile("XAudio2Controls/src/XA2TabPanelBase.cs"));
            // A lazy match with Singleline lets the initializer span several lines and stop at its
            // first closing brace; the quoted names inside it are then pulled out one by one.
            string list = Regex.Match(source, @"resourceStrings = \{(.*?)\};", RegexOptions.Singleline).Groups[1].Value;
            MatchCollection names = Regex.Matches(list, "\"([^\"]+)\"");
            // The list must hold eighteen names; a change to its size fails here before any file
            // is opened.
            Assert.Equal(18, names.Count);
            foreach (Match name in names)
            {
                using (FileStream file = File.OpenRead(RepoFile("SynergyLib/Resources/" + name.Groups[1].Value + ".wav")))
                {
                    DrumPatchLoader.Load(file, out WaveFormat format);
                }
                Assert.Equal(WaveFormatEncoding.Pcm, DrumPatchLoader.LastLoadedPatchInfo.PatchWaveFormatEncoding);
                Assert.True(DrumPatchLoader.LastLoadedPatchInfo.PatchSize > 0);
            }
        }
    }
}
