using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.BL;
using Core.BL.Managers;
using Xunit;

namespace Tests
{
    public class CachingTests
    {
        [Fact]
        public async Task DataIsKeptPerSectionAndNotReturnedPastItsLifetime()
        {
            var sports = new Dictionary<long, SportType> { { 1, new SportType(1, "Football") } };
            var stored = DateTime.Now;

            // Each section keeps its own data, so two puts with the same time don't overwrite each
            // other.
            await CachingManager.PutData(sports, "caching-test.sports", stored);
            await CachingManager.PutData(new List<string> { "a", "b" }, "caching-test.names", stored);

            // The date given to GetData is the oldest store time accepted. Data stored ten minutes
            // after it comes back; data stored ten minutes before it gives null.
            var fresh = await CachingManager.GetData<Dictionary<long, SportType>>("caching-test.sports", stored.AddMinutes(-10));
            Assert.Equal("Football", fresh[1].Name);
            Assert.Equal(new List<string> { "a", "b" }, await CachingManager.GetData<List<string>>("caching-test.names", stored.AddMinutes(-10)));
            Assert.Null(await CachingManager.GetData<Dictionary<long, SportType>>("caching-test.sports", stored.AddMinutes(10)));
        }

        [Fact]
        public async Task PersistentDataOfTheSameDayIsReplacedNotKeptStale()
        {
            var day = new DateTime(2026, 3, 5);
            // A new section on each run keeps persistent data from earlier runs out of the check.
            var section = "caching-test.persistent." + Guid.NewGuid();

            await CachingManager.PutPersistentData(new List<string> { "first" }, section, day);
            // Both puts use the same day, so the second must replace the first.
            await CachingManager.PutPersistentData(new List<string> { "second" }, section, day);

            Assert.Equal(new List<string> { "second" }, await CachingManager.GetPersistentData<List<string>>(section, day));
        }
    }
}
