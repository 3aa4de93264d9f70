/*
 * Tests the language handler against the English texts and a second language file. xUnit builds a
 * new instance for each test, so the constructor writes Languages/Test.txt before every test.
 * Dispose then deletes the file and switches back to English, so the process-wide language does
 * not leak into the next test.
 */
using System;
using System.IO;
using Velnoza.Wpf.Localization;
using Xunit;

namespace GarvoLio.Tests
{
    public class LocalizationTests : IDisposable
    {
        private readonly string testLanguage = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages", "Test.txt");

        public LocalizationTests()
        {
            // The tests expect TextTokens.FilecopiedToDestinationFolder to be id 10005, since its
            // Test text comes from this line. Its {0} is filled from GetValue's argument array.
            File.WriteAllLines(testLanguage, new[] { "# a second language", "15=Anwenden", "10005=Kopiert nach {0}" });
        }

        public void Dispose()
        {
            File.Delete(testLanguage);
            ResourceLanguageHandler.SetLanguage("English");
        }

        [Fact]
        public void EnglishHasTheTextsOfNumbersNamedIdsAndTokens()
        {
            ResourceLanguageHandler.SetLanguage("English");
            Assert.Equal("Apply", ResourceLanguageHandler.GetValue(15));
            Assert.Equal("Name", ResourceLanguageHandler.GetValue(ResourceLanguageHandler.App_Program_TagName));
            Assert.Equal("Warning", ResourceLanguageHandler.GetValue((int)LanguageEnums.Common.Warning));
            Assert.Equal("Files copied to C:\\x", ResourceLanguageHandler.GetValue((int)TextTokens.FilecopiedToDestinationFolder, new object[] { "C:\\x" }));
            // An id with no text gives "#" followed by the number, so 42 gives "#42".
            Assert.Equal("#42", ResourceLanguageHandler.GetValue(42));
            // Only the file-filter part ending in |*.xml is checked, not the whole text.
            Assert.Contains("|*.xml", ResourceLanguageHandler.GetValue(210));
        }

        // The main window passes RegistrySettings.Language, "" when none is stored; the registry
        // itself cannot be reached under Mono (its key path lives in ApplicationModel).
        [Fact]
        public void AStoredLanguageWithAFileIsTakenElseEnglish()
        {
            // Expects exactly English and the Test file written by the constructor, in that order.
            Assert.Equal(new[] { "English", "Test" }, ResourceLanguageHandler.AvailableLanguages.ToArray());

            // Both an empty name and a name with no language file fall back to English.
            ResourceLanguageHandler.SetLanguage("");
            Assert.Equal("English", ResourceLanguageHandler.getCurrentLanguage());

            ResourceLanguageHandler.SetLanguage("Test");
            Assert.Equal("Test", ResourceLanguageHandler.getCurrentLanguage());

            ResourceLanguageHandler.SetLanguage("Klingon");
            Assert.Equal("English", ResourceLanguageHandler.getCurrentLanguage());
        }

        [Fact]
        public void SwitchingTheLanguageChangesTheTexts()
        {
            ResourceLanguageHandler.SetLanguage("Test");
            Assert.Equal("Anwenden", ResourceLanguageHandler.GetValue(15));
            Assert.Equal("Kopiert nach D:", ResourceLanguageHandler.GetValue((int)TextTokens.FilecopiedToDestinationFolder, new object[] { "D:" }));
            ResourceLanguageHandler.SetLanguage("English");
            Assert.Equal("Apply", ResourceLanguageHandler.GetValue(15));
        }
    }
}
