using System;
using System.Collections.Generic;
using Core;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A single key–value table serves every check below, so each case differs only in the key and
    /// type asked for.
    /// </summary>
    public class BaseParserTests
    {
        /// <summary>
        /// The null under "empty" is a key that is present with no value. A required check throws
        /// on it, while an optional check reports it absent.
        /// </summary>
        static readonly Dictionary<string, object> Json = new Dictionary<string, object>
        {
            { "id", 7L }, { "name", "Football" }, { "odds", 2.5 }, { "empty", null }
        };

        [Fact]
        public void RequiredAttributeMustBePresentWithItsType()
        {
            Json.CheckAttribute("id", typeof(long), "/sport");
            // A whole number is read as long, and still counts where a double is asked for.
            BaseParser.CheckAttribute(Json, "id", typeof(double), "/sport");
            var missing = Assert.Throws<Exception>(() => BaseParser.CheckAttribute(Json, "order", typeof(long), "/sport"));
            Assert.Contains("/sport", missing.Message);
            Assert.Throws<Exception>(() => BaseParser.CheckAttribute(Json, "empty", typeof(string), "/sport"));
            Assert.Throws<Exception>(() => BaseParser.CheckAttribute(Json, "name", typeof(long), "/sport"));
            // A list in place of an object is refused as well.
            Assert.Throws<Exception>(() => BaseParser.CheckAttribute(new List<object>(), "id", typeof(long), "/sport"));
        }

        [Fact]
        public void OptionalAttributeIsFalseWhenAbsentAndThrowsOnAnotherType()
        {
            Assert.True(Json.HasOptionalAttribute("odds", typeof(double)));
            Assert.False(BaseParser.HasOptionalAttribute(Json, "order", typeof(long), "/sport"));
            Assert.False(BaseParser.HasOptionalAttribute(Json, "empty", typeof(string), "/sport"));
            // A present attribute of the wrong type throws instead of counting as absent.
            Assert.Throws<Exception>(() => BaseParser.HasOptionalAttribute(Json, "name", typeof(Dictionary<string, object>), "/sport"));
        }
    }
}
