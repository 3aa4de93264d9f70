/*
 * Checks InputValidator's text checks case by case. For most checks an empty text passes, but an
 * empty file name fails.
 */
using MbusOpcServerInterface;
using Xunit;

namespace GarvoLio.Tests
{
    public class InputValidatorTests
    {
        /// <summary>
        /// Only plain digits pass. A sign, a leading space, a decimal point and a value beyond
        /// int's range (eleven nines) all fail.
        /// </summary>
        [Theory]
        [InlineData("", true)]
        [InlineData("2500", true)]
        [InlineData("-1", false)]
        [InlineData(" 5", false)]
        [InlineData("1.5", false)]
        [InlineData("99999999999", false)]
        public void IntIsDigitsOrEmpty(string text, bool valid)
        {
            Assert.Equal(valid, InputValidator.ValidateInt(text));
        }

        /// <summary>
        /// Both bounds are inclusive: 0 and 251 pass, 252 fails. An empty text still passes.
        /// </summary>
        [Theory]
        [InlineData("", true)]
        [InlineData("0", true)]
        [InlineData("251", true)]
        [InlineData("252", false)]
        [InlineData("x", false)]
        public void IntInRangeKeepsTheBounds(string text, bool valid)
        {
            Assert.Equal(valid, InputValidator.ValidateInt(text, 0, 251));
        }

        /// <summary>
        /// Letters, digits, underscore and dash pass. A dot, a space or a non-ASCII letter such as
        /// ä fails.
        /// </summary>
        [Theory]
        [InlineData("", true)]
        [InlineData("Meter_1-02", true)]
        [InlineData("Meter.1", false)]
        [InlineData("Heat meter", false)]
        [InlineData("Mätare", false)]
        public void ItemNameCannotSplitTheItemId(string name, bool valid)
        {
            Assert.Equal(valid, InputValidator.ValidateItemName(name, false));
        }

        /// <summary>
        /// Unlike the item name, an empty file name fails. A space or a dot also fails.
        /// </summary>
        [Theory]
        [InlineData("Plant_2", true)]
        [InlineData("", false)]
        [InlineData("My plant", false)]
        [InlineData("Plant.v2", false)]
        public void FilenameIsAPlainName(string name, bool valid)
        {
            Assert.Equal(valid, InputValidator.ValidateFilename(name, false));
        }

        /// <summary>
        /// Exactly four dot-separated numbers of at most 255 each pass. Three parts, a part of 256
        /// or a host name fail.
        /// </summary>
        [Theory]
        [InlineData("", true)]
        [InlineData("192.168.0.10", true)]
        [InlineData("255.255.255.255", true)]
        [InlineData("256.1.1.1", false)]
        [InlineData("10.0.0", false)]
        [InlineData("meter.example.com", false)]
        public void IpIsFourNumbersUpTo255(string text, bool valid)
        {
            Assert.Equal(valid, InputValidator.ValidateIPString(text, false));
        }

        /// <summary>
        /// Hex takes 0-9 and a-f in either case. BCD takes decimal digits only, so "0aF9" is hex
        /// but not BCD. Empty passes both; a space or "G" fails both.
        /// </summary>
        [Theory]
        [InlineData("", true, true)]
        [InlineData("0aF9", true, false)]
        [InlineData("12345678", true, true)]
        [InlineData("0G", false, false)]
        [InlineData("12 34", false, false)]
        public void HexAndBcdTakeTheirDigits(string text, bool hex, bool bcd)
        {
            Assert.Equal(hex, InputValidator.ValidateHexString(text, false));
            Assert.Equal(bcd, InputValidator.ValidateBCDString(text, false));
        }
    }
}
