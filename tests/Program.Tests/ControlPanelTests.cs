using System.Collections.Generic;
using ControlPanelUI.ViewModels;
using NCheck.Core.Util;
using Newtonsoft.Json;
using Xunit;

namespace Program.Tests
{
    public class ControlPanelTests
    {
        // The web control panel hands the signed-in user's roles to the program as one value or as a list.
        [Fact]
        public void SessionRolesAreReadFromOneValueOrAList()
        {
            var one = JsonConvert.DeserializeObject<SessionInfo>("{\"currentRole\":\"EMP_ADMIN\",\"roles\":\"EMP_ADMIN\"}", new CustomArrayConverter<string>());
            var many = JsonConvert.DeserializeObject<SessionInfo>("{\"currentRole\":\"USER\",\"roles\":[\"USER\",\"VISITOR_ADMIN\"]}", new CustomArrayConverter<string>());

            Assert.Equal(new List<string> { "EMP_ADMIN" }, one.Roles);
            Assert.Equal(new List<string> { "USER", "VISITOR_ADMIN" }, many.Roles);
        }
    }
}
