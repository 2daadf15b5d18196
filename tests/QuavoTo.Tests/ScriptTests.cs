using System.Collections.Generic;
using System.Globalization;
using System.IO;
using QuavoTo;
using QuavoTo.V1;
using Xunit;

namespace QuavoTo.Tests
{
    public class ScriptTests
    {
        [Fact]
        public void ParsesLinesAndArguments()
        {
            var commands = CommandParser.Parse("// start\nAlice: See you at 10:30.\n: Note: rain\n@bgm(\"town\")\n@Alice.enter(casual, \"x: 10\", anim:\"fade, in\")\n@se_stop()");

            Assert.Equal(5, commands.Count);
            var line = (ContentCommand)commands[0];
            Assert.Equal(("Alice", "See you at 10:30.", 1), (line.NickName, line.Text, line.Id));
            Assert.Equal("", ((ContentCommand)commands[1]).NickName);
            Assert.Equal("Note: rain", ((ContentCommand)commands[1]).Text);
            Assert.Equal(new[] { "town" }, ((FuncCommand)commands[2]).Args);
            var enter = (CharacterCommand)commands[3];
            Assert.Equal(("Alice", "enter"), (enter.Name, enter.FuncName));
            Assert.Equal(new[] { "casual", "x: 10", "anim:fade, in" }, enter.Args);
            Assert.Empty(((FuncCommand)commands[4]).Args);
        }

        [Fact]
        public void LinksChoicesAndConditions()
        {
            var commands = CommandParser.Parse("@choice\n@option Left\n@restart\n@option Right\n@if love >= 2\nyes\n@else\n@end clear\n@end\n@wait 1.5 input");

            var start = (ChoiceStartCommand)commands[0];
            Assert.Equal(new[] { 2, 4 }, start.choices.ConvertAll(c => c.Id));
            Assert.Equal(10, start.choiceEnd.Id);
            Assert.Same(start.choiceEnd, start.choices[0].choiceEnd);
            Assert.Same(start, ((ChoiceRestartCommand)commands[2]).choiceStart);
            var condition = (ConditionStartCommand)commands[4];
            Assert.Equal(new[] { "love >= 2", "" }, condition.conditions.ConvertAll(c => c.Expression));
            Assert.True(condition.conditionEnd.Clear);
            Assert.Equal(9, condition.conditions[1].conditionEnd.Id);
            var wait = (WaitCommand)commands[10];
            Assert.Equal((1.5f, true), (wait.Time, wait.WaitForInput));
        }

        [Theory]
        [InlineData("@option Left")]
        [InlineData("@choice\n@option Left")]
        [InlineData("@end")]
        [InlineData("@else")]
        [InlineData("@bgm(\"town)")]
        [InlineData("@jump 3")]
        [InlineData("@wait soon")]
        public void RejectsMalformedScripts(string script)
        {
            Assert.Null(CommandParser.Parse(script));
        }

        // canvas and animation files hold dot decimals, read and written the same in a comma-decimal locale; an animation without "loop" does not loop
        [Fact]
        public void CanvasAndAnimationFilesKeepTheirNumbersInAnyLocale()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var canvas = new CanvasData();
                canvas.Nodes.Add(CanvasData.CreateNode("image", new Dictionary<string, string> { { "name", "lamp" }, { "x", "1.5" }, { "px", "0.25" } }));
                Assert.Equal((1.5f, 0.25f), (canvas.Nodes[0].x, ((CanvasData.Image)canvas.Nodes[0]).px));
                Assert.Contains("x=\"1.5\"", canvas.ToXml());
                var fade = new Animation();
                Assert.True(fade.LoadXML("<animation><curve name=\"alpha\" type=\"float\"><k t=\"0\" v=\"0\"/><k t=\"0.5\" v=\"1\"/></curve></animation>"));
                Assert.Equal((500, false, 0.5f), (fade.Length, fade.Looped, fade.GetCurve<float>("alpha").Get(250)));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AssetPacksKeepNamesAndMetaOutsideAscii()
        {
            var packed = new MemoryStream();
            Assert.True(AssetPack.Write(new BinaryWriter(packed), "bg/図書館.png", new byte[] { 1, 2, 3 }, new Dictionary<string, string> { { "title", "夜の図書館" } }));
            var pack = new AssetPack();
            Assert.True(pack.Open(packed.ToArray()));
            var header = pack.ReadHeader();
            Assert.Equal(("bg/図書館.png", "夜の図書館"), (header.name, header.meta["title"]));
            Assert.Equal(new byte[] { 1, 2, 3 }, pack.ReadData());
        }

        [Fact]
        public void AssignsAndComparesVariables()
        {
            var e = new Expressions();
            e.Assign("love = 2");
            e.Assign("love += 3");
            e.Assign("hate -= 1");
            e.Assign("copy = love");

            Assert.True(e.Compare("love == 5 && hate < 0"));
            Assert.True(e.Compare("unset || copy >= 5"));
            Assert.False(e.Compare("love != 5"));
            Assert.False(e.Compare("unset"));
            var loaded = new Expressions();
            loaded.FromJson(e.ToJson());
            Assert.Equal("{\"love\":5,\"hate\":-1,\"copy\":5}", loaded.ToJson());
        }
    }
}
