/*
 * Exercises the trading plug-ins' row logic and their XML history files. It covers the levels
 * robot deciding whether to send, cancel or wait, its protective stop, and the number parser each
 * plug-in reads its form fields with. It also covers the Intervaler mode parser, the LevelTwo view
 * model and the Scalp settings. Each history test deletes the file first, checks that a missing
 * file loads as an empty collection, then saves, reloads and compares fields. Where a row has a
 * run flag set before saving, it comes back false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using QuavaBex.Models;
using RiskMan.Models;
using TheDoubleStop.Models;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>Плагины: решения роботов и их история</summary>
    public class PluginTests
    {
        public PluginTests()
        {
            // CommonDocuments пуст вне Windows: файлы истории ложатся относительно текущей папки
            Directory.SetCurrentDirectory(TestData.TempDir());
        }

        /// <summary>
        /// The folder name is joined with a hand-written backslash, not Path.Combine. Off Windows
        /// the prefix is empty and a backslash is an ordinary character, so the path names a file
        /// in the current directory set by the constructor.
        /// </summary>
        private static string Legacy(string file)
        {
            // 001, 003 и 006 складывают файлы в CommonDocuments + "\RiskMan" + "\имя"
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\RiskMan" + file;
        }

        [Fact]
        public void LevelsRowSendsCancelsOrWaits()
        {
            // Buy row with level 100, activation 95 and cancel 105. At 99, between activation and
            // level, it sends. At 106, past the cancel bound, it cancels. At 102, above the level
            // but short of 105, it waits.
            var buy = new TableItem { Operation = RiskMan.Config.cfg.Buy, Level = 100, PriceActivated = 95, OtstCancel = 105 };
            buy.Price = 99;
            Assert.Equal(Sended.SENDING, buy.CheckLevels());
            buy.Price = 106;
            Assert.Equal(Sended.CANCEL, buy.CheckLevels());
            buy.Price = 102;
            Assert.Equal(Sended.WAITING, buy.CheckLevels());

            // Sell row, the mirror image. At 101, between the level and activation 105, it sends.
            // At 94, below cancel 95, it cancels. At 97, between cancel and level, it waits.
            var sell = new TableItem { Operation = RiskMan.Config.cfg.Sell, Level = 100, PriceActivated = 105, OtstCancel = 95 };
            sell.Price = 101;
            Assert.Equal(Sended.SENDING, sell.CheckLevels());
            sell.Price = 94;
            Assert.Equal(Sended.CANCEL, sell.CheckLevels());
            sell.Price = 97;
            Assert.Equal(Sended.WAITING, sell.CheckLevels());

            // With no order the row may send. An active order makes it wait, and once that order
            // is cancelled it may send again.
            Assert.Equal(Sended.SENDING, buy.IsSended());
            buy.Order = new OrderModel { Status = RiskMan.Config.cfg.Active };
            Assert.Equal(Sended.WAITING, buy.IsSended());
            buy.Order.Status = RiskMan.Config.cfg.Cancel;
            Assert.Equal(Sended.SENDING, buy.IsSended());
        }

        [Fact]
        public void ProtectiveStopIsSentKeptOrDropped()
        {
            var row = new TableItem();
            // A short of 2 with 2 left on the entry order and no stop order yet, so the stop is
            // due to be sent.
            var stop = new StopItem { CurOstatok = -2, Order = new OrderModel { OstCount = 2 } };
            Assert.Equal(Sended.SENDING, stop.IsSend(row));
            stop.StopOrder = new StopOrderModel { Status = RiskMan.Config.cfg.Active };
            Assert.Equal(Sended.WAITING, stop.IsSend(row));
            // Once the remaining count changes from -2 to 3, the stop is due again, though its
            // order is still active.
            stop.CurOstatok = 3;
            Assert.Equal(Sended.SENDING, stop.IsSend(row));
            // A cancelled stop order leaves the stop due to be sent again.
            stop.StopOrder.Status = RiskMan.Config.cfg.Cancel;
            Assert.Equal(Sended.SENDING, stop.IsSend(row));

            row.Order = new OrderModel();
            stop.StopOrder = new StopOrderModel { Status = RiskMan.Config.cfg.Performed, Result = "Связ. заявка исполнена" };
            // A stop that executed with the linked-order result clears both the stop order and the
            // row's entry order to null.
            stop.IsSend(row);
            Assert.Null(stop.StopOrder);
            Assert.Null(row.Order);
        }

        [Fact]
        public void LevelsHistoryKeepsRowsStopped()
        {
            // File.Delete does nothing for a missing file, so this passes on a first run too;
            // removing the file makes the next read see no history.
            File.Delete(Legacy(QuavaBex.XMLHistory.FILENAME_TABLEITEMS));
            // With no file, GetXmlData gives an empty collection, not null.
            Assert.Empty((ObservableCollection<TableItem>)QuavaBex.XMLHistory.GetXmlData(QuavaBex.XMLHistory.FILENAME_TABLEITEMS));
            var rows = new ObservableCollection<TableItem> { new TableItem { Account = "A", ClientCode = "C", Seccode = "SBER", Level = 250.5, Operation = RiskMan.Config.cfg.Sell, isRun = true } };
            QuavaBex.XMLHistory.SetXmlData(QuavaBex.XMLHistory.FILENAME_TABLEITEMS, rows);
            var loaded = ((ObservableCollection<TableItem>)QuavaBex.XMLHistory.GetXmlData(QuavaBex.XMLHistory.FILENAME_TABLEITEMS)).Single();
            Assert.Equal(("SBER", 250.5, RiskMan.Config.cfg.Sell), (loaded.Seccode, loaded.Level, loaded.Operation));
            // The row was saved with isRun true, yet it loads stopped.
            Assert.False(loaded.isRun);
        }

        [Theory]
        [InlineData(typeof(QuavaBex.Models.TableItem))]
        [InlineData(typeof(IntervalerPlugin.Model.TableItem))]
        public void ControlTextThatIsNoNumberIsAFormatError(Type plugin)
        {
            // Each plug-in assembly carries its own TheControllerRisk.Settings.Config, so the
            // method is looked up by name in the assembly of the given row type and invoked
            // statically.
            var read = plugin.Assembly.GetType("TheControllerRisk.Settings.Config").GetMethod("ToDoubleFormControls");
            Assert.Equal(2.5, (double)read.Invoke(null, new object[] { "2.5" }));
            foreach (var text in new[] { "abc", "100x" })
                Assert.IsType<FormatException>(Assert.Throws<System.Reflection.TargetInvocationException>(() => read.Invoke(null, new object[] { text })).InnerException);
        }

        [Fact]
        public void IntervalerModeAndHistory()
        {
            // The mode string gives one operation letter per step, in order, with the plus signs
            // dropped.
            Assert.Equal(new[] { 'B', 'S', 'S', 'B' }, new IntervalerPlugin.Model.LogicItem().GetOperation("B+S+S+B"));
            File.Delete(Legacy(IntervalerPlugin.XMLHistory.FILENAME_TABLEITEMS));
            File.Delete(Legacy(IntervalerPlugin.XMLHistory.FILENAME_LOGICITEMS));
            // Both history files are gone, so the rows and the logic state each load empty.
            Assert.Empty((ObservableCollection<IntervalerPlugin.Model.TableItem>)IntervalerPlugin.XMLHistory.GetXmlData(IntervalerPlugin.XMLHistory.FILENAME_TABLEITEMS));
            Assert.Empty((List<IntervalerPlugin.Model.LogicItem>)IntervalerPlugin.XMLHistory.GetXmlData(IntervalerPlugin.XMLHistory.FILENAME_LOGICITEMS));

            var rows = new ObservableCollection<IntervalerPlugin.Model.TableItem> { new IntervalerPlugin.Model.TableItem { Account = "SPBFUT001", Seccode = "RIZ6", Interval = 15, Mode = "S+B+S+B", IsRun = true } };
            // Logic state partway through a cycle: step 2, with the operations still to come.
            var logic = new List<IntervalerPlugin.Model.LogicItem> { new IntervalerPlugin.Model.LogicItem { Account = "SPBFUT001", CurrRow = 2, Operations = new List<char> { 'S', 'B' } } };
            IntervalerPlugin.XMLHistory.SetXmlData(IntervalerPlugin.XMLHistory.FILENAME_TABLEITEMS, rows);
            IntervalerPlugin.XMLHistory.SetXmlData(IntervalerPlugin.XMLHistory.FILENAME_LOGICITEMS, logic);
            var row = ((ObservableCollection<IntervalerPlugin.Model.TableItem>)IntervalerPlugin.XMLHistory.GetXmlData(IntervalerPlugin.XMLHistory.FILENAME_TABLEITEMS)).Single();
            Assert.Equal(("RIZ6", 15, "S+B+S+B"), (row.Seccode, row.Interval, row.Mode));
            // IsRun was saved true and comes back false.
            Assert.False(row.IsRun);
            var item = ((List<IntervalerPlugin.Model.LogicItem>)IntervalerPlugin.XMLHistory.GetXmlData(IntervalerPlugin.XMLHistory.FILENAME_LOGICITEMS)).Single();
            Assert.Equal(2, item.CurrRow);
            // The step index and the list of operations are restored unchanged.
            Assert.Equal(new[] { 'S', 'B' }, item.Operations);
        }

        [Fact]
        public void LevelTwoHistoryAndViewModel()
        {
            File.Delete(Legacy(LevelTwo.Config.XMLHistory.FILENAME_L2ITEMS));
            // With no file, Load gives an empty collection.
            Assert.Empty(LevelTwo.Config.History.Load());
            var row = new LevelTwo.ViewModels.Level2ViewModel { Account = "SPBFUT001", Seccode = "RIZ6", MinLevel = 90000, MaxLevel = 110000, isRun = true };
            var changed = new List<string>();
            ((INotifyPropertyChanged)row).PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            row.isTrade = true;
            row.MinLevel = 91000;
            // Exactly two notifications arrive, in the order the properties were set, each named
            // after its property. isRun was set before the handler was attached, so it is not
            // counted.
            Assert.Equal(new[] { "isTrade", "MinLevel" }, changed);

            var copy = (LevelTwo.ViewModels.Level2ViewModel)row.Clone();
            copy.Seccode = "SiZ6";
            // The copy is a separate object. Changing its code leaves the original at RIZ6, while
            // the copy kept the edited MinLevel 91000 and isTrade.
            Assert.Equal(("RIZ6", 91000d, true), (row.Seccode, copy.MinLevel, copy.isTrade));

            LevelTwo.Config.History.Save(new ObservableCollection<LevelTwo.ViewModels.Level2ViewModel> { row });
            var loaded = LevelTwo.Config.History.Load().Single();
            Assert.Equal(("RIZ6", 91000d, 110000d), (loaded.Seccode, loaded.MinLevel, loaded.MaxLevel));
            // isRun comes back false even though it was true when saved.
            Assert.False(loaded.isRun);
            // After loading, ModeList equals the list of a freshly made Level2.
            Assert.Equal(new LevelTwo.Models.Level2().ModeList, loaded.ModeList);
        }

        [Fact]
        public void ScalpHistoryKeepsCodeSettingsAndVolumes()
        {
            // Unlike Legacy, this path uses Path.Combine and the folder is created first. Off
            // Windows, the empty CommonDocuments makes it a RiskMan folder under the current
            // directory.
            var folder = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "RiskMan")).FullName;
            File.Delete(Path.Combine(folder, History.XMLHistory.FILENAME_CODELIST));
            File.Delete(Path.Combine(folder, History.XMLHistory.FILENAME_VOLUMELIST));
            Assert.Empty((ScalpIxmevio.Models.CodeSettingsItems)History.XMLHistory.GetXmlData(History.XMLHistory.FILENAME_CODELIST));
            // With no file, the volume settings still load as an object, holding an empty
            // VolumeList.
            Assert.Empty(((ScalpIxmevio.Models.VolumeItems)History.XMLHistory.GetXmlData(History.XMLHistory.FILENAME_VOLUMELIST)).VolumeList);

            var codes = new ScalpIxmevio.Models.CodeSettingsItems { new ScalpIxmevio.Models.CodeSettingsItem { Account = "SPBFUT001", ClientCode = "SPBFUT001", Seccode = "RIZ6", OrderOtst = 10, SLOtst = 200, SlSpread = 50, TakeOtst = 400 } };
            var volumes = new ScalpIxmevio.Models.VolumeItems { Lot = 50, Seccode = "RIZ6", VolumeList = new List<int> { 25, 50, 100 } };
            History.XMLHistory.SetXmlData(History.XMLHistory.FILENAME_CODELIST, codes);
            History.XMLHistory.SetXmlData(History.XMLHistory.FILENAME_VOLUMELIST, volumes);
            var code = ((ScalpIxmevio.Models.CodeSettingsItems)History.XMLHistory.GetXmlData(History.XMLHistory.FILENAME_CODELIST)).Single();
            Assert.Equal(("RIZ6", 10d, 200d, 50d, 400d), (code.Seccode, code.OrderOtst, code.SLOtst, code.SlSpread, code.TakeOtst));
            var vol = (ScalpIxmevio.Models.VolumeItems)History.XMLHistory.GetXmlData(History.XMLHistory.FILENAME_VOLUMELIST);
            Assert.Equal((50, "RIZ6"), (vol.Lot, vol.Seccode));
            // The volume list keeps its values and their order.
            Assert.Equal(new[] { 25, 50, 100 }, vol.VolumeList);
        }
    }
}
