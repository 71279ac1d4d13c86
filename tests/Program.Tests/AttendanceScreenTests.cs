using System;
using Xunit;
using CyviLin.ViewModels;
using Prism.Events;

namespace Program.Tests
{
    public class AttendanceScreenTests
    {
        [Fact]
        public void Probe()
        {
            var vm = new PeripheralGroupUserControlViewModel(null, new EventAggregator());
        }
    }
}
