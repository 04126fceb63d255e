/*
 * Checks the game's refusal and edge-case behaviour in two ways. Some tests drive the console
 * player through TestGame and read the log, which accumulates in the StringWriter that the
 * TestGame constructor installs as Host.Output. Others build objects directly. Needs and
 * purchasing settings are ScriptableObject instances filled by JsonUtility.FromJsonOverwrite.
 * Handbook controllers get their private fields set by name through Scenes.Set and read back by
 * reflection. Each test that uses TestGame disposes it, which deletes its private persistent data
 * folder.
 */
using System.IO;
using CosmoLift.Economy;
using CosmoLift.Handbook;
using CosmoLift.Needs;
using CosmoLift.Player;
using CosmoLift.SaveSystem;
using CosmoLift.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace CosmoLift.Tests
{
    /// <summary>
    /// The rules and error paths that the jobs rest on, and the purchasing piece's settings.
    /// </summary>
    public sealed class RuleTests
    {
        [Fact]
        public void UnlistedOrMissingScenesAreRefusedWithTheirErrors()
        {
            using var game = new TestGame();
            game.Start();
            // The cast only holds after a TestGame has been constructed. The three direct loads
            // below write to this log without clearing it, so all three errors can be asserted
            // together.
            var output = (StringWriter)Host.Output;

            SceneLoader.LoadScene("Tutorial");
            SceneLoader.LoadScene(" ");
            SceneLoader.LoadScene("Loading");
            Assert.Contains("[Error] Сцена 'Tutorial' не добавлена в список сцен.", output.ToString());
            Assert.Contains("[Error] Не указано название загружаемой сцены.", output.ToString());
            Assert.Contains("[Error] Нельзя загрузить Loading через Loading.", output.ToString());
            // Do returns only what the wait printed. The asserted MainMenu shows that none of the
            // refused loads changed the scene.
            Assert.Contains("Сцена: MainMenu", game.Do("wait 2"));
        }

        [Fact]
        public void TheShiftEndsOnlyAfterTheTripInProgress()
        {
            using var game = new TestGame();
            game.Play();
            // The trip to floor 3 starts 58 seconds into the shift, so the next 2.5-second wait
            // reaches 00:00 while the ride is still under way.
            game.Do("click StartShiftButton", "wait 58", "click ReturnItemButton", "click OpenPanelButton", "click Floor3Button");

            string timeUp = game.Do("wait 2.5");
            Assert.Contains("TimerText: 00:00", timeUp);
            // At 00:00 no results are printed yet, because the shift waits for the trip in
            // progress.
            Assert.DoesNotContain("VisitorsResultText", timeUp);

            // Two more seconds let the trip finish. The results then count its one visitor.
            string results = game.Do("wait 2");
            Assert.Contains("VisitorsResultText: Посетителей: 1", results);
            Assert.Contains("ResultText: Смена завершена.", results);
        }

        [Fact]
        public void TheNightRefillsPaidNeedsDrainsUnpaidOnesAndRefusesATotalTooHigh()
        {
            // Food costs 10 a day with 2 cells, and heat costs 5 a day with 3 cells.
            NeedDefinition food = Need("{\"saveId\":\"food\",\"displayName\":\"Еда\",\"dailyCost\":10,\"cellCount\":2}");
            NeedDefinition heat = Need("{\"saveId\":\"heat\",\"displayName\":\"Тепло\",\"dailyCost\":5,\"cellCount\":3}");
            var plan = new DailyPaymentPlan(new[] { food, heat }, 10);
            plan.Needs[0].RestoreCells(1);
            // Asking for 99 cells is clamped to heat's cellCount of 3, as the next assertions
            // show.
            plan.Needs[1].RestoreCells(99);
            plan.Needs[0].IsSelectedForPayment = true;
            plan.Needs[1].IsSelectedForPayment = true;
            Assert.Equal(3, plan.Needs[1].CurrentCells);
            Assert.Equal(25, plan.TotalCost);

            var wallet = new Wallet(20);
            // The wallet of 20 is below the total of 25. The commit is refused and changes
            // nothing: not the balance, not food's single cell, not the selections.
            Assert.False(plan.TryCommitDay(wallet));
            Assert.Equal(20, wallet.Balance);
            Assert.Equal(1, plan.Needs[0].CurrentCells);
            Assert.True(plan.Needs[1].IsSelectedForPayment);

            plan.Needs[1].IsSelectedForPayment = false;
            // With heat deselected the commit succeeds and takes the whole 20. Paid food refills
            // from 1 to 2 cells, unpaid heat drains from 3 to 2, and every selection is cleared.
            Assert.True(plan.TryCommitDay(wallet));
            Assert.Equal(0, wallet.Balance);
            Assert.Equal(2, plan.Needs[0].CurrentCells);
            Assert.Equal(2, plan.Needs[1].CurrentCells);
            Assert.False(plan.Needs[0].IsSelectedForPayment);
            Assert.Null(plan.FatalNeed);

            plan.Needs[1].RestoreCells(1);
            // Heat, set to one cell and left unpaid, drains on this night. The commit still
            // returns true, but the plan reports heat as its FatalNeed.
            Assert.True(plan.TryCommitDay(new Wallet(10)));
            Assert.Same(plan.Needs[1], plan.FatalNeed);
        }

        [Fact]
        public void AWrongVersionOrABrokenSaveIsRefusedWithAWarning()
        {
            using var game = new TestGame();
            game.WriteSave(day: 4, balance: 60, waitingForPayment: false, version: 2);
            // A version 2 save is refused with a warning, and play begins a fresh run on day 1.
            string refused = game.Play();
            Assert.Contains("[Warning] Версия сохранения 2 не поддерживается.", refused);
            Assert.Contains("DayText: День 1 из 7", refused);

            File.WriteAllText(game.SavePath, "{ broken");
            // Unparseable JSON logs an error. Whitespace-only content gives a warning and a null
            // out value.
            Assert.False(RunSaveService.TryLoad(out _));
            File.WriteAllText(game.SavePath, " ");
            Assert.False(RunSaveService.TryLoad(out RunSaveData empty));
            Assert.Null(empty);
            string log = ((StringWriter)Host.Output).ToString();
            Assert.Contains("[Error] Не удалось загрузить сохранение:", log);
            Assert.Contains("[Warning] Файл сохранения пуст или повреждён.", log);
        }

        [Fact]
        public void TheHandbookShowsItsEmptyAndMissingPageStates()
        {
            using var game = new TestGame();
            game.Start();
            HandbookController empty = Handbook(new HandbookPageDefinition[0]);
            // One frame lets the controller run its start-up and show the empty-list placeholder
            // with a 0 / 0 count.
            Host.RunFrame(0.05f);
            Assert.Equal("Страницы справочника не назначены.", Text(empty, "bodyText"));
            Assert.Equal("0 / 0", Text(empty, "pageNumberText"));

            HandbookController missing = Handbook(new[] { ScriptableObject.CreateInstance<HandbookPageDefinition>(), null });
            Host.RunFrame(0.05f);
            // Moving from the blank first page lands on the null entry, shown with the placeholder
            // title and counted as page 2 of 2.
            missing.ShowNextPage();
            Assert.Equal("Страница не назначена", Text(missing, "titleText"));
            Assert.Equal("2 / 2", Text(missing, "pageNumberText"));
        }

        [Fact]
        public void XboxCloudSettingsExposeTheValuesOfTheirAsset()
        {
            var settings = ScriptableObject.CreateInstance<XboxCloudSettings>();
            // The private m_-prefixed serialized fields are filled from JSON, and the test checks
            // that each public property returns them.
            JsonUtility.FromJsonOverwrite(
                "{\"m_EnablePurchaseValidation\":true,\"m_CloudCodeModuleName\":\"Module\"," +
                "\"m_ServiceTicketFunctionName\":\"Ticket\",\"m_ValidatePurchaseFunctionName\":\"Validate\"}",
                settings);

            Assert.True(settings.EnablePurchaseValidation);
            Assert.Equal("Module", settings.CloudCodeModuleName);
            Assert.Equal("Ticket", settings.ServiceTicketFunctionName);
            Assert.Equal("Validate", settings.ValidatePurchaseFunctionName);
        }

        private static NeedDefinition Need(string json)
        {
            var need = ScriptableObject.CreateInstance<NeedDefinition>();
            JsonUtility.FromJsonOverwrite(json, need);
            return need;
        }

        /// <summary>
        /// Builds a controller with fresh text and button components. It assigns them, and the page
        /// array, to the controller's private fields by name.
        /// </summary>
        private static HandbookController Handbook(HandbookPageDefinition[] pages)
        {
            HandbookController handbook = new GameObject("Handbook").AddComponent<HandbookController>();
            Scenes.Set(handbook, ("pages", pages));
            foreach (string field in new[] { "titleText", "bodyText", "pageNumberText" })
            {
                Scenes.Set(handbook, (field, new GameObject(field).AddComponent<TMP_Text>()));
            }

            Scenes.Set(
                handbook,
                ("previousButton", new GameObject("Previous").AddComponent<Button>()),
                ("nextButton", new GameObject("Next").AddComponent<Button>()));
            return handbook;
        }

        /// <summary>
        /// Reads a private text field by reflection. A misspelt field name makes GetField return
        /// null, so the call throws.
        /// </summary>
        private static string Text(HandbookController handbook, string field) =>
            ((TMP_Text)typeof(HandbookController)
                .GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .GetValue(handbook)).text;
    }
}
