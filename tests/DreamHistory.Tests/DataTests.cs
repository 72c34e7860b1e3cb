/*
 * Checks the game's data tables: importing workbook sheets through DhDataInfoManager, reading them
 * back from binary and JSON files, looking rows up with the static finders, and turning cell text
 * into field types. Import builds a manager and fills the tables that the assertions then read
 * through static members. Every Import call runs ForgetDataInstance first. AssertShippedTables
 * pins the shipped workbook's row counts and one array cell, and the save and load tests repeat it
 * after each round trip. One test does the same import, binary save and load for
 * DhoDataInfoManager.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using Zensator;
using Zensator.DreamHistory;
using static DreamHistory.Tests.TestSupport;

namespace DreamHistory.Tests
{
    public class DataTests
    {
        /// <summary>
        /// Runs ForgetDataInstance and creates the manager with Activator.CreateInstance(type,
        /// true), which allows a non-public constructor. It then imports every sheet that LoadExcel
        /// read from the workbook. The tables are checked through static members, so callers only
        /// need the returned manager to write files from it.
        /// </summary>
        static DhDataInfoManager Import(string workbook)
        {
            ForgetDataInstance();
            var manager = (DhDataInfoManager)Activator.CreateInstance(typeof(DhDataInfoManager), true);
            manager.ImportExcelDatas(JDataInfoManager.LoadExcel(workbook));
            return manager;
        }

        static void AssertShippedTables()
        {
            // The shipped workbook gives 7 item, 4 help, 3 story and 3 wrong rows; comparing them
            // as one array shows all four counts when it fails.
            Assert.Equal(new[] { 7, 4, 3, 3 }, new[] { DhDataInfoManager.ItemDatas.Count, DhDataInfoManager.HelpDatas.Count, DhDataInfoManager.StoryDatas.Count, DhDataInfoManager.WrongDatas.Count });
            // Item 102's Params cell must come back as the float array {1.5, 2}, so array
            // conversion is checked after every round trip.
            Assert.Equal(new[] { 1.5f, 2f }, DhDataInfoManager.FindItem(102).Params);
        }

        [Fact]
        public void ImportSkipsTheHeaderEndsAtABlankRowKeepsTheFirstDuplicateAndLoadsTheRestOfABadRow()
        {
            // Logs captures the log lines written during the import, so the error and exception
            // messages can be matched afterwards.
            var logs = Logs(() => Import(DataPath("Data/Mistakes.xlsx")));

            // Only keys 101 and 102 load, because the header row is skipped and reading stops at
            // the blank row.
            Assert.Equal(new[] { 101, 102 }, DhDataInfoManager.ItemDatas.Keys.OrderBy(k => k));
            // A second row with key 101, named B, does not replace the first one named A; it is
            // reported as an Error log naming its key and name.
            Assert.Equal("A", DhDataInfoManager.FindItem(101).NameKR);
            var bad = DhDataInfoManager.FindItem(102);
            // Row 102 has a word in a number column: MaxCount stays 0, while NameKR and Desc still
            // load and the exception is logged.
            Assert.Equal((0, "C", "word in a number column"), (bad.MaxCount, bad.NameKR, bad.Desc));
            Assert.Contains(logs, l => l.StartsWith("Error:") && l.Contains("ItemKey: 101 | ItemName: B"));
            Assert.Contains(logs, l => l.StartsWith("Log: [Exception]Load [Item]"));
            // The Wrong sheet still holds its one row despite the errors on the Item sheet.
            Assert.Single(DhDataInfoManager.WrongDatas);
        }

        [Fact]
        public async Task LoadExcelAsyncReadsTheSameWorkbookAsLoadExcel()
        {
            var sync = JDataInfoManager.LoadExcel(ShippedWorkbook);
            var async = await JDataInfoManager.LoadExcelAsync(ShippedWorkbook);

            // The third column (index 2) of each of the four sheets must match row by row between
            // the two loaders.
            foreach (var sheet in new[] { "Item", "Help", "Story", "Wrong" })
                Assert.Equal(sync[sheet].Rows.Select(r => r[2].Text), async[sheet].Rows.Select(r => r[2].Text));
        }

        [Fact]
        public void BinarySaveAndLoadFromAFileFromBytesAndTheShippedTable()
        {
            var file = Path.GetTempFileName();
            // GetTempFileName creates an empty file for WriteAllBinaryDataInfos to fill.
            Import(ShippedWorkbook).WriteAllBinaryDataInfos(file);

            // Clear empties the tables, so each read that follows must restore them by itself. The
            // file-path overload and the byte-array overload are checked in turn.
            DhDataInfoManager.Instance.Clear();
            DhDataInfoManager.Instance.ReadAllBinaryDataInfos(file);
            AssertShippedTables();

            DhDataInfoManager.Instance.Clear();
            DhDataInfoManager.Instance.ReadAllBinaryDataInfos(File.ReadAllBytes(file));
            AssertShippedTables();

            ForgetDataInstance();
            // LoadAll reads the binary table kept as a Resources TextAsset and must give the same
            // tables as the imported workbook.
            DhDataInfoManager.LoadAll(Resources.Load<TextAsset>("99. DataInfo/DataTable"));
            AssertShippedTables();
        }

        [Fact]
        public void JsonSaveAndLoadBringsBackAllFourTables()
        {
            var file = Path.GetTempFileName();
            Import(ShippedWorkbook).WriteAllJsonFile(file);
            DhDataInfoManager.Instance.Clear();

            DhDataInfoManager.Instance.ReadAllJsonText(File.ReadAllText(file));

            AssertShippedTables();
            // Story row 3 keeps its Korean SubTitle, so non-ASCII text survives the JSON round
            // trip.
            Assert.Equal("대장간", DhDataInfoManager.StoryDatas[3].SubTitle);
        }

        [Fact]
        public void FindersOnTheShippedData()
        {
            // The lookups below run against the shipped binary table. A missing key gives null,
            // and a stage with no matches gives an empty sequence rather than null.
            DhDataInfoManager.LoadAll(Resources.Load<TextAsset>("99. DataInfo/DataTable"));

            Assert.Null(DhDataInfoManager.FindItem(999));
            Assert.Equal(new[] { 111, 112, 113 }, DhDataInfoManager.FindItemsInStage(1, 2).Select(i => i.Key).OrderBy(k => k));
            Assert.Empty(DhDataInfoManager.FindItemsInStage(2, 2));
            Assert.Equal("초가집 마당", DhDataInfoManager.FindStroyData(1, 2).Single().SubTitle);
            Assert.Equal("자전거", DhDataInfoManager.FindWorngItem(902).Name);
            Assert.Equal(903, DhDataInfoManager.FindWorngData(903).Single().Key);
            // Five items are to be found in stage 1 of the shipped data.
            Assert.Equal(5, DhDataInfoManager.GetFindItemCountInStage(1));
            Assert.Equal(new[] { 3, 4 }, DhDataInfoManager.FindHelpDataInStage(2).Select(h => h.Key).OrderBy(k => k));
        }

        [Fact]
        public void DhoDataInfoManagerImportsSavesLoadsAndFindsItems()
        {
            ForgetDataInstance();
            // ForgetDataInstance runs both before the test and in finally, so it also runs when an
            // assertion fails.
            try
            {
                var file = Path.GetTempFileName();
                var manager = (DhoDataInfoManager)Activator.CreateInstance(typeof(DhoDataInfoManager), true);
                manager.ImportExcelDatas(JDataInfoManager.LoadExcel(DataPath("Data/DhoItems.xlsx")));
                manager.WriteAllBinaryDataInfos(file);
                manager.Clear();

                // The written bytes are wrapped in a TextAsset, the same form LoadAll takes from
                // Resources.
                DhoDataInfoManager.LoadAll(new TextAsset(File.ReadAllBytes(file)));

                Assert.Equal(2, DhoDataInfoManager.ItemDatas.Count);
                Assert.Equal(new[] { 1f, 2.5f }, DhoDataInfoManager.FindItem(1).Params);
                Assert.Equal("Inkstone", DhoDataInfoManager.FindItem(2).NameEn);
            }
            finally { ForgetDataInstance(); }
        }

        [Fact]
        public void CellsConvertToTheFieldTypesAndABlankRowIsNotValid()
        {
            var row = new DhDataInfo_Item();

            // AutoConvert turns cell text into the requested type: an int, a float, a bool, an
            // enum by name, or a comma-separated float array ("1,2.5" gives {1, 2.5}).
            Assert.Equal(3, row.AutoConvert(typeof(int), "3"));
            Assert.Equal(0.5f, row.AutoConvert(typeof(float), "0.5"));
            Assert.Equal(true, row.AutoConvert(typeof(bool), "True"));
            Assert.Equal(eItemType.ChangeImage, row.AutoConvert(typeof(eItemType), "ChangeImage"));
            Assert.Equal(new[] { 1f, 2.5f }, row.AutoConvert(typeof(float[]), "1,2.5"));
            // An empty cell gives null, but text that is not a number throws FormatException.
            Assert.Null(row.AutoConvert(typeof(int), ""));
            Assert.Throws<FormatException>(() => row.AutoConvert(typeof(int), "many"));
            // A new row with nothing set is not valid, and setting Desc alone makes it valid.
            Assert.False(row.IsValid);
            row.Desc = "text";
            Assert.True(row.IsValid);
        }
    }
}
