/*
 * Expects an opened dictionary entry to be spoken as its title with markup removed, then its
 * description, or as the title alone when the description is empty.
 */
using Xunit;

namespace CoteriesAccess.Tests
{
    public class DictionaryEntryTests : ModFixture
    {
        [Fact]
        public void EntryIsSpokenAsTitleAndDescriptionOrTitleAlone()
        {
            var panel = Add<DictionaryDescriptionPanel>("DescriptionPanel");

            panel.SetValues("<b>Embrace</b>", "The change.");
            panel.SetValues("Masquerade", "");

            Assert.Equal(new[] { "Embrace. The change.", "Masquerade" }, Said());
        }
    }
}
