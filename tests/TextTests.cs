/*
 * Checks, in one xUnit test, that setting a language id loads texts from an XML file beside the
 * assembly and that serializing writes known and missing texts.
 */
using System.IO;
using Bratazo;
using BRATAZO.Dalie64PlugIn;
using Xunit;

namespace Tests
{
    public class TextTests
    {
        [Fact]
        public void LanguageIdLoadsItsTextsAndSerializeWritesKnownAndMissingTexts()
        {
            string folder = Path.Combine(Path.GetDirectoryName(typeof(MainDialog).Assembly.Location), "Lng");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "LocalizedText_TS.xml"),
                "<texts lang=\"ts\"><text id=\"TEST_HELLO\">Hallo\\nWelt</text></texts>");

            // Setting the id is expected to load the file written above, so it must come after the
            // write.
            LocalizedText.LanguageId = "ts";

            Assert.Equal("ts", LocalizedText.LanguageId);
            // The escaped backslash-n stored in the file is expected back as a real newline.
            Assert.Equal("Hallo\nWelt", LocalizedText.Get("TEST_HELLO", "Hello"));
            // The default given here is expected to reappear as this id's text in the serialized
            // file.
            Assert.Equal("Gone", LocalizedText.Get("TEST_MISSING", "Gone"));
            Assert.Equal("TEST_UNKNOWN", LocalizedText.Get("TEST_UNKNOWN"));

            string file = Path.Combine(Path.GetTempPath(), "texts.xml");
            LocalizedText.Serialize(file);
            string xml = File.ReadAllText(file);
            Assert.Contains("<text id=\"TEST_HELLO\">Hallo\nWelt</text>", xml);
            Assert.Contains("<text id=\"TEST_MISSING\">Gone</text>", xml);
            // Loaded texts must sit after the available-texts marker and before the missing-texts
            // marker.
            Assert.True(xml.IndexOf("available texts") < xml.IndexOf("TEST_HELLO") && xml.IndexOf("TEST_HELLO") < xml.IndexOf("missing texts"));
        }
    }
}
