/*
 * Tests how OpcInterface.ReadValue turns an OPC item change into the text fields of a TagModel
 * (Value, Quality, Status, TimeStamp, QualityToolTip), and how GetQualityString words a quality.
 * One test runs a live subscription against a test server and writes a value through a second
 * client, using WaitFor because the updates arrive on callbacks. The other tests build the change
 * event with Change and call ReadValue directly, so their results can be checked at once.
 */
using System;
using System.Threading;
using MbusOpcServerInterface;
using OpcLabs.EasyOpc;
using OpcLabs.EasyOpc.DataAccess;
using OpcLabs.EasyOpc.DataAccess.OperationModel;
using Xunit;

namespace GarvoLio.Tests
{
    public class MonitorTests
    {
        /// <summary>
        /// Every descriptor and event in these tests points at this one server.
        /// </summary>
        private static readonly ServerDescriptor server = new ServerDescriptor("Test.Server.1");

        /// <summary>
        /// Builds a tag in channel Ch1 and device M1 with no group; accessRights is passed as text
        /// so a non-numeric value can also be tried.
        /// </summary>
        private static TagModel Tag(string name, string accessRights)
        {
            return new TagModel { ChannelName = "Ch1", DeviceName = "M1", TagName = name, AccessRights = accessRights };
        }

        /// <summary>
        /// Polls up to 200 times, 10 ms apart (about two seconds), then checks the condition once
        /// more, so a timeout fails the test instead of passing silently.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(10);
            }
            Assert.True(condition());
        }

        private static EasyDAItemChangedEventArgs Change(TagModel tag, DAVtq vtq, Exception exception)
        {
            // The tag is the state object of the group arguments, and that is how ReadValue
            // reaches the tag it updates; vtq or exception may be null.
            return new EasyDAItemChangedEventArgs(new DAItemGroupArguments(server, new DAItemDescriptor(tag.ItemId), new DAGroupParameters(1000), tag), vtq, exception);
        }

        // The test wires the subscription itself (OpcTagReader cannot load under Mono): one
        // subscription with the tag as its state, each change passed to OpcInterface.ReadValue,
        // and a write through a second client.
        [Fact]
        public void ASubscribedTagWaitsThenShowsTheWrittenValue()
        {
            TagModel tag = Tag("Volume", "3");
            // With IsFirstRead set, a waiting item shows "Waiting for data...". Without it, the
            // same status gives "Bad (Waiting for data)", as the next test shows.
            tag.IsFirstRead = true;
            using (var reader = new EasyDAClient())
            using (var writer = new EasyDAClient())
            {
                reader.ItemChanged += (sender, e) => OpcInterface.ReadValue(e);
                // A 20 ms update rate keeps the waits short.
                reader.SubscribeMultipleItems(new[] { new DAItemGroupArguments(server, new DAItemDescriptor(tag.ItemId), new DAGroupParameters(20), tag) });
                WaitFor(() => tag.Quality == "Waiting for data...");

                writer.WriteItemValue(server, new DAItemDescriptor(tag.ItemId), "42");
                WaitFor(() => tag.Value == "42");
                // "Good " keeps a trailing space because a generic good status adds no text in
                // parentheses.
                Assert.Equal("Good ", tag.Quality);
                Assert.Equal("", tag.Status);
                Assert.NotEqual("", tag.TimeStamp);
            }
        }

        [Fact]
        public void AnItemNeverWrittenIsBadAfterTheFirstRead()
        {
            TagModel tag = Tag("Never", "1");
            tag.Value = "old";
            // Without IsFirstRead, a waiting item with a null value overwrites the old value "old"
            // with "".
            OpcInterface.ReadValue(Change(tag, new DAVtq(null, DateTime.UtcNow, new DAQuality(DAStatusChoice.WaitingForInitialData)), null));
            Assert.Equal("", tag.Value);
            Assert.Equal("Bad (Waiting for data)", tag.Quality);
            Assert.Equal(new DAQuality(DAStatusChoice.WaitingForInitialData).ToString(), tag.QualityToolTip);
        }

        [Fact]
        public void AFailedReadShowsTheErrorButNotForWriteOnlyTags()
        {
            var error = new InvalidOperationException("no answer");
            TagModel readTag = Tag("Flow", "1");
            TagModel writeOnlyTag = Tag("Reset", "2");
            // A null vtq together with an exception stands for a failed read.
            OpcInterface.ReadValue(Change(readTag, null, error));
            OpcInterface.ReadValue(Change(writeOnlyTag, null, error));

            Assert.Equal("Read Error", readTag.Quality);
            Assert.Equal(error.ToString(), readTag.Status);
            // Both tags show "Read Error", but only the readable tag (rights "1") gets the
            // exception text in Status. Write-only rights "2" leave Status empty.
            Assert.Equal("Read Error", writeOnlyTag.Quality);
            Assert.Equal("", writeOnlyTag.Status);
        }

        [Fact]
        public void AnAccessRightThatIsNoNumberEndsInStatus()
        {
            TagModel tag = Tag("Odd", "rw");
            // "rw" cannot be read as a number; the test only requires that something ends up in
            // Status.
            OpcInterface.ReadValue(Change(tag, null, new InvalidOperationException()));
            Assert.NotEqual("", tag.Status);
        }

        [Theory]
        [InlineData(DAStatusChoice.CommunicationFailure, "Bad (Comm Failure)")]
        [InlineData(DAStatusChoice.BadOther, "Bad ")]
        [InlineData(DAStatusChoice.LastUsableValue, "Uncertain (Last Usable Value)")]
        [InlineData(DAStatusChoice.SubNormal, "Uncertain (Sub Normal)")]
        [InlineData(DAStatusChoice.GoodOther, "Good ")]
        public void QualityTextsFollowQualityAndStatus(DAStatusChoice status, string text)
        {
            // The text is the quality word, a space, then the status in parentheses. Generic
            // statuses such as BadOther leave only "Bad ".
            Assert.Equal(text, OpcInterface.GetQualityString(new DAQuality(status)));
        }
    }
}
