/*
 * Checks that LanguageManager picks its language from a culture name, exposes that culture's
 * decimal separator and answers both known and unknown text ids.
 */
using System.Collections.Generic;
using MITEVEX.Lang.Core;
using Xunit;

namespace Tests
{
    public class LanguageTests
    {
        [Fact]
        public void LanguageIsChosenByCultureAndAnswersKnownAndUnknownIds()
        {
            // Instance is shared, so the second Init below reconfigures the same object.
            var manager = LanguageManager.Instance;
            manager.Init("it-IT", new List<Language> { new Language(e_Languages.EN), new Language(e_Languages.IT) }, "");

            Assert.Equal(e_Languages.Italiano, manager.Current.ID);
            Assert.Equal("it-IT", manager.Culture.Name);
            Assert.Equal(",", manager.DecimalSeparator);
            Assert.Equal(LangConsts.HshCustomTranslations[3000], manager[3000]);
            // An id with no translation comes back as "ToTranslate-" plus the id, by the int
            // indexer and by GetTranslation alike.
            Assert.Equal("ToTranslate-263", manager[263]);
            Assert.Equal("ToTranslate-263", manager.GetTranslation("263"));

            // xx-XX matches neither listed language, and the test expects Deutsch, the first one
            // in the list.
            manager.Init("xx-XX", new List<Language> { new Language(e_Languages.DE), new Language(e_Languages.EN) }, "");
            Assert.Equal(e_Languages.Deutsch, manager.Current.ID);
        }
    }
}
