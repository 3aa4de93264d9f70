/*
 * Checks CsvHelper's name helpers against sample names.
 */
using MbusOpcServerInterface.Helpers;
using Xunit;

namespace GarvoLio.Tests
{
    public class CsvHelperTests
    {
        /// <summary>
        /// Only a last dash followed by nothing but digits splits the name. The number keeps its
        /// leading zero, so "A-1-03" gives "03" and "A-1". "Meter12" and "Meter-12a" give no number
        /// and stay whole.
        /// </summary>
        [Theory]
        [InlineData("Meter-12", "12", "Meter")]
        [InlineData("Meter12", null, "Meter12")]
        [InlineData("Meter-12a", null, "Meter-12a")]
        [InlineData("A-1-03", "03", "A-1")]
        public void NameNumberIsTheTrailingDashNumber(string name, string number, string withoutNumber)
        {
            Assert.Equal(number, CsvHelper.GetNameNumber(name));
            Assert.Equal(withoutNumber, name.GetNameWithoutNumber());
        }

        [Fact]
        public void ProperNameDropsSpacesAndSwedishLetters()
        {
            // Besides dropping the space and replacing ö and ä with o and a, each word's first
            // letter is capitalised.
            Assert.Equal("FlodeMatare", CsvHelper.MakeProperName("flöde mätare"));
        }
    }
}
