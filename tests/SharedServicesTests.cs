using System;
using Xunit;

namespace VIPCoreLibrary.Tests
{
    public class SharedServicesTests
    {
        [Fact]
        public void SystemSettings_J43()
        {
            Db.Clear("eb_store", "eb_dmtable_number");
            Db.Exec("insert into eb_store (eb_storeid, eb_mallid, eb_name) values (?, ?, ?)", "S01", "M01", "Store one");
            Db.Exec("insert into eb_dmtable_number (eb_group, eb_from, eb_to, eb_desci) values (?, ?, ?, ?)", "AGE", 20, 29, "twenties");
            Db.InRequest(Public.ClearCompleteData);
            Assert.Equal("M01", Public.GetMallID("S01"));
            Assert.Equal("twenties", Public.GetDmtable("AGE", 25));
            Assert.Null(Public.GetDmtable("AGE", 30));
        }
    }
}
