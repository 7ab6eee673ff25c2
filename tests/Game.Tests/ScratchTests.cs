using System;
using System.Linq;
using Rs2;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class ScratchTests
    {
        readonly ITestOutputHelper _out;
        public ScratchTests(ITestOutputHelper o) { _out = o; }

        void Try(GameHost game, params string[] lines)
        {
            foreach (var l in lines) { try { game.Do(l); } catch (Exception e) { _out.WriteLine("! " + l + ": " + (e.InnerException ?? e).Message); } }
        }

        [Fact]
        public void Scratch()
        {
            var err = new System.IO.StringWriter(); Console.SetError(err);
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                Func<string> cache = () => { var d = (System.Collections.IDictionary)typeof(Lanroto.AssetUpdater).GetField("_cachedAssetBundles", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Lanroto.AssetUpdater.instance); var sb = ""; foreach (System.Collections.DictionaryEntry e in d) sb += e.Key + "=" + Player.GetMember(e.Value, "refCount") + "/" + (Player.GetMember(e.Value, "assetBundle") != null) + " "; return sb; };
                _out.WriteLine("lobby cache: " + cache() + " prev " + Player.GetMember(Rs2.SceneManager.instance, "_previousSceneBundleName"));
                Try(game, "tap DialogLobby gevScenario", "wait 30", "tap WorldMapStageButton#1 OnClick", "wait 10", "tap StageInfoController gevStart");
                game.RunUntil(() => game.scene == "Stage_1_1_1" && PlayManager.hasInstance() && PlayManager.instance.isPlaying);
                _out.WriteLine("stage cache: " + cache() + " prev " + Player.GetMember(Rs2.SceneManager.instance, "_previousSceneBundleName"));
                Try(game, "wait 30", "tap HudController gevQuitClicked", "wait 100");
                _out.WriteLine(Player.Screens());
                foreach (var step in new[] { "wait 300", "tap DialogGameInfoUI gevClose", "wait 300" }) { Try(game, step); _out.WriteLine("> " + step); _out.WriteLine(Player.Screens()); }
                //_out.WriteLine("cleared 1-1: " + Account.instance.activeAvatar.isClearedStageBySceneCode((DataCode.Value)838926609) + " lock 1-2 " + ((GameObject)Player.GetMember(Player.Find("WorldMapStageButton#2"), "lockIcon")).activeSelf + " marker 1-2 " + ((GameObject)Player.GetMember(Player.Find("WorldMapStageButton#2"), "avatarMarker")).activeSelf);
                var blocks = System.Text.RegularExpressions.Regex.Split(err.ToString(), "\n(?=[A-Z][a-z]+: )");
                foreach (var g in blocks.Select(b => string.Join("\n", b.Split('\n').Where(l => !l.Contains(" System.")).Take(7))).GroupBy(b => b)) _out.WriteLine(g.Count() + "x " + g.Key);
            }
        }
    }
}
