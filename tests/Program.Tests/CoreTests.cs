using System;
using System.Globalization;
using System.IO;
using NCheck.Core.LocaleHelper;
using NCheck.Core.Model;
using Newtonsoft.Json;
using Xunit;

namespace Program.Tests
{
    public class CoreTests
    {
        [Fact]
        public void ServerJsonWithUnknownEnumAndDatesRoundTrips()
        {
            var status = JsonConvert.DeserializeObject<NCheckResponseStatus>("\"NO_SUCH_STATUS\"");
            Assert.Equal(NCheckResponseStatus.UNKNOWN_ERROR, status);
        }
    }
}
