using System;
using System.Collections.Generic;
using CatCafe.Data;
using CatCafe.Enums;
using Runaway.Extensions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rules of the maker's helpers that the jobs rest on: child lookup, data tables, weighted picks.</summary>
    public class SearchAndDataTests
    {
        [Fact]
        public void NamedChildIsFoundAlongItsPathAndAMissingOneIsNull()
        {
            EngineHost.Reset();
            Transform root = new GameObject("Settings").transform;
            new GameObject("Content").transform.SetParent(root, false);
            Transform window = new GameObject("Window").transform;
            window.SetParent(root, false);
            Transform scrollView = new GameObject("ScrollView").transform;
            scrollView.SetParent(window, false);
            Transform content = new GameObject("Content").transform;
            content.SetParent(scrollView, false);

            // Each segment is looked up below the previous one, so the root's own "Content" is not taken.
            Assert.Same(content, root.SearchForNamedChild("Window/Content"));
            Assert.Same(content, root.SearchForNamedChild("Window/ScrollView/Content"));
            Assert.Null(root.SearchForNamedChild("Window/Viewport/Content", false));
            Assert.Null(root.SearchForNamedChild<Camera>("Window/Missing"));
        }

        [Fact]
        public void DataTableRowsLandInTheDataClass()
        {
            string table = "{\"Items\":[" +
                "{\"ID\":\"spring\",\"EventType\":4,\"EventStartTimeProxy\":1700000000,\"EventDuration\":3600,\"PrimaryColourProxy\":\"#FF0000\"}," +
                "{\"ID\":\"summer\",\"EventType\":1}]}";

            List<IGEventData> rows = JsonHelper.FromJson<IGEventData>(table);

            Assert.Equal(new[] { "spring", "summer" }, rows.ConvertAll(r => r.ID));
            Assert.Equal(IGEventType.CAT_EVENT, rows[0].EventType);
            Assert.Equal(IGEventType.DoubleCurrencyEvent, rows[1].EventType);
            // Filled by OnAfterDeserialize from the proxies.
            Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc), rows[0].EventStartTime);
            Assert.Equal(new DateTime(2023, 11, 14, 23, 13, 20, DateTimeKind.Utc), rows[0].GetEventEndTime());
            Assert.Equal(Color.red, rows[0].PrimaryColour);
        }

        [Fact]
        public void WeightedPickNeverTakesAZeroWeight()
        {
            // The zero and negative weights come first, where a roll of 0 would land if they counted.
            Dictionary<string, int> weights = new Dictionary<string, int> { { "never", 0 }, { "negative", -5 }, { "always", 3 } };
            for (int i = 0; i < 50; i++)
            {
                Assert.Equal("always", RandomExtensions.WeightedDictionary<string>.GetWeightedValue(weights));
            }

            Assert.Null(RandomExtensions.WeightedDictionary<string>.GetWeightedValue(new Dictionary<string, int> { { "never", 0 } }));
        }
    }
}
