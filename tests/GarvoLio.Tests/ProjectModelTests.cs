using System.Collections.Generic;
using MbusOpcServerInterface;
using MbusOpcServerInterface.Model;
using Xunit;

namespace GarvoLio.Tests
{
    public class ProjectModelTests
    {
        private class Recorder : IObserver
        {
            public readonly List<ApplicationModel.Actions> Heard = new List<ApplicationModel.Actions>();

            public void update(ApplicationModel.Actions action, object parameter)
            {
                Heard.Add(action);
            }
        }

        // The save checks the file names of M-Bus ASCII projects, which nothing marks but the type.
        [Fact]
        public void AsciiFollowsTheTypeAndObserversHearTheProject()
        {
            var project = new ProjectModel { ProjectType = ProjectType.MbusAscii };
            Assert.True(project.IsMBusAscii);
            project.ProjectType = ProjectType.Modbus;
            Assert.False(project.IsMBusAscii);

            var recorder = new Recorder();
            project.AddObserver(recorder);
            project.NotifyObservers(ApplicationModel.Actions.STOP_MONITOR);
            project.NotifyObservers(ApplicationModel.Actions.UPDATE_VIEW);
            Assert.Equal(new List<ApplicationModel.Actions> { ApplicationModel.Actions.STOP_MONITOR, ApplicationModel.Actions.UPDATE_VIEW }, recorder.Heard);
        }
    }
}
