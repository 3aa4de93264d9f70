/*
 * Checks TagModel's derived values and helpers: CanWrite from the access rights, how ItemId is
 * built, ViewDataType lookup, Clone independence, ResetScaling, the name and register comparers,
 * and the static type lists the property window depends on. Each test builds tags with object
 * initializers and asserts on the computed results, with no OPC connection.
 */
using System.Collections.Generic;
using MbusOpcServerInterface;
using Xunit;

namespace GarvoLio.Tests
{
    public class TagModelTests
    {
        private static TagModel Tag(string group)
        {
            return new TagModel { ChannelName = "Ch1", GroupName = group, DeviceName = "M1", TagName = "Energy" };
        }

        [Theory]
        [InlineData("1", false)]
        [InlineData("2", true)]
        [InlineData("3", true)]
        [InlineData("", false)]
        public void CanWriteFollowsAccessRights(string accessRights, bool canWrite)
        {
            // Rights "2" and "3" allow writing; "1" and an empty string do not.
            Assert.Equal(canWrite, new TagModel { AccessRights = accessRights }.CanWrite);
        }

        [Fact]
        public void ItemIdJoinsGroupAndDeviceWithAnUnderscore()
        {
            // ItemId is Channel.Group_Device.Tag. An empty group drops both the group and the
            // underscore.
            Assert.Equal("Ch1.G1_M1.Energy", Tag("G1").ItemId);
            Assert.Equal("Ch1.M1.Energy", Tag("").ItemId);
        }

        [Fact]
        public void ViewDataTypeNamesTheNumberFromTheLists()
        {
            // "11" is found in the lists and shown as "Boolean"; an unknown number such as "99" is
            // shown as its own text.
            Assert.Equal("Boolean", new TagModel { DataType = "11" }.ViewDataType);
            Assert.Equal("99", new TagModel { DataType = "99" }.ViewDataType);
        }

        [Fact]
        public void CloneCopiesTheSettingsIntoAnIndependentTag()
        {
            TagModel tag = Tag("G1");
            tag.DataType = "5";
            tag.ModBusRegister = "100";
            tag.EngFullScale = "10";
            tag.Value = "1.5";
            var changes = new List<string>();
            // The handler is attached before cloning, so any event raised on the original by Clone
            // or by edits to the clone would be recorded.
            tag.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);

            TagModel clone = (TagModel)tag.Clone();
            clone.Value = "2";
            clone.TagName = "Power";

            Assert.Equal("Ch1.G1_M1.Power", clone.ItemId);
            Assert.Equal("5", clone.DataType);
            Assert.Equal("100", clone.ModBusRegister);
            Assert.Equal("10", clone.EngFullScale);
            Assert.Equal("Energy", tag.TagName);
            Assert.Equal("1.5", tag.Value);
            // Nothing is recorded, so the clone neither shares the original's subscribers nor
            // raises events on it.
            Assert.Empty(changes);
        }

        [Fact]
        public void ResetScalingEmptiesTheSixScaleFields()
        {
            // DataRecord is set to prove that ResetScaling leaves fields outside scaling alone.
            var tag = new TagModel { PolynomOffset = "1", PolynomRatio = "2", RawZeroScale = "3", RawFullScale = "4", EngZeroScale = "5", EngFullScale = "6", DataRecord = "7" };
            tag.ResetScaling();
            // The concatenation is empty only if all six fields are empty.
            Assert.Equal("", tag.PolynomOffset + tag.PolynomRatio + tag.RawZeroScale + tag.RawFullScale + tag.EngZeroScale + tag.EngFullScale);
            Assert.Equal("7", tag.DataRecord);
        }

        [Fact]
        public void ComparersOrderNumbersByValueBeforeTexts()
        {
            var tags = new List<TagModel>
            {
                new TagModel { TagName = "b", ModBusRegister = "10" },
                new TagModel { TagName = "10", ModBusRegister = "" },
                new TagModel { TagName = "9", ModBusRegister = "9" },
                new TagModel { TagName = "a", ModBusRegister = "100" },
            };
            // Numeric names sort by value (9 before 10, unlike text order where "10" precedes
            // "9"), then the texts a and b follow.
            tags.Sort(new TagModel.NameComparer());
            Assert.Equal(new[] { "9", "10", "a", "b" }, tags.ConvertAll(t => t.TagName));
            tags.Sort(new TagModel.RegisterComparer());
            // Registers sort numerically (9, 10, 100), and the empty register comes after the
            // numbers.
            Assert.Equal(new[] { "9", "10", "100", "" }, tags.ConvertAll(t => t.ModBusRegister));
        }

        [Fact]
        public void TypeListsHoldWhatThePropertyWindowLooksFor()
        {
            // The status bits use index 6, and the window compares the descriptions lowercased.
            Assert.Equal(11, TagModel.ListDataTypesMbus[6].Number);
            // Lowercased so the checks match the window's lowercase comparison.
            var descriptions = TagModel.ListTagTypesMbus.ConvertAll(t => t.ToString().ToLower());
            Assert.Contains("value", descriptions);
            Assert.Contains("status", descriptions);
            Assert.Contains("manufacturer specific", descriptions);
            // Number is cast to int because the comparison is against the plain number 9.
            Assert.Equal(9, (int)TagModel.ListTagTypesMbus.Find(t => t.ToString() == "Manufacturer specific").Number);
        }
    }
}
