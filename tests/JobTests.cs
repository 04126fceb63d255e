using System.IO;
using System.Linq;
using CosmoLift.Audio;
using UnityEngine;
using Xunit;

namespace CosmoLift.Tests
{
    /// <summary>
    /// One test a job of the game, played through the console player's scenes and data.
    /// </summary>
    public sealed class JobTests
    {
        [Fact]
        public void PlayShowsTheLoadingScreenForItsMinimumTimeThenTheGame()
        {
            using var game = new TestGame();
            Assert.Contains("Сцена: MainMenu", game.Start());

            string loading = game.Do("click PlayButton", "wait 0.5");
            Assert.Contains("Сцена: Loading", loading);
            Assert.Contains("StatusText: Загрузка...", loading);

            // Thirty steps of 0.05 s add 1.5 s to the first 0.5 s, 2 s in all. At least one step
            // must still show Loading at 100% with its done status, so Loading stays up after the
            // load completes, and Game comes only at the end.
            string[] screens = Enumerable.Range(0, 30).Select(_ => game.Do("wait 0.05")).ToArray();
            Assert.Contains(screens, screen => screen.Contains("Сцена: Loading") && screen.Contains("StatusText: Готово") && screen.Contains("ProgressText: 100%"));
            Assert.Contains("Сцена: Game", screens.Last());
        }

        [Fact]
        public void ANewRunStartsOnDayOneAndASavedOneIsContinuedAtThePaymentDesk()
        {
            using var game = new TestGame();
            string hub = game.Play();
            Assert.Contains("DayText: День 1 из 7", hub);
            Assert.Contains("BalanceText: Баланс: 50", hub);
            Assert.Contains("Need0Text: Еда: 2/2, цена 10", hub);
            Assert.Contains("[StartShiftButton]", hub);

            // A saved run that waits for payment opens at the night desk instead of at the shift
            // start.
            game.WriteSave(day: 3, balance: 77, waitingForPayment: true, food: 1);
            string continued = game.Play();
            Assert.Contains("DayText: День 3 из 7", continued);
            Assert.Contains("BalanceText: Баланс: 77", continued);
            Assert.Contains("Need0Text: Еда: 1/2", continued);
            Assert.Contains("[NextDayButton]", continued);
            Assert.DoesNotContain("[StartShiftButton]", continued);
            // Once 2 s have run, the continued night plays its own music.
            Assert.Contains("Музыка: NightAfterShift", game.Do("wait 2"));
        }

        [Fact]
        public void AShiftCountsDownServesVisitorsInTurnAndPaysItsEarningsIntoTheWallet()
        {
            using var game = new TestGame();
            game.Play();
            Assert.Contains("TimerText: 01:00", game.Do("click StartShiftButton"));

            string correct = game.Do("click ReturnItemButton", "click OpenPanelButton", "click Floor3Button");
            Assert.Contains("EarningsText: Заработок: 10", correct);
            Assert.Contains("ResultText: Спасибо! Семечко уже тянется к свету.", correct);

            // A trip takes 4.2 s: 1.1 s of closing doors, 2 s of movement and 1.1 s of opening.
            // After that the next visitor stands in the cab.
            Assert.Contains("VisitorNameText: Ваахи Ррун", game.Do("wait 4.2"));
            string wrong = game.Do("click ContinueDialogueButton", "click OpenPanelButton", "click Floor1Button");
            // The wrong floor takes 5 off the 10 already earned, and the shift total below stays
            // at 5.
            Assert.Contains("EarningsText: Заработок: 5", wrong);
            Assert.Contains("ResultText: Рррр! Здесь нечего есть!", wrong);

            string results = game.Do("wait 60");
            Assert.Contains("TimerText: 00:00", results);
            Assert.Contains("VisitorsResultText: Посетителей: 2", results);
            Assert.Contains("MistakesResultText: Ошибок: 1", results);
            Assert.Contains("FinalEarningsResultText: Итого: 5", results);
            // The shift's 5 is paid into the opening 50, giving 55.
            Assert.Contains("BalanceText: Баланс: 55", game.Do("click ContinueAfterShiftButton"));
        }

        [Fact]
        public void AVisitorsChoiceJumpsToItsLineRevealsTheItemAndTheFloorWaitsForItsReturn()
        {
            using var game = new TestGame();
            game.WriteSave(day: 3, balance: 50, waitingForPayment: false);
            game.Play();

            string first = game.Do("click StartShiftButton", "click OpenPanelButton");
            Assert.Contains("VisitorNameText: Мозгоед Ыых", first);
            Assert.Contains("VisitorImage: картинка BrainEater", first);
            Assert.Contains("[Choice1Button] Покажите, что у вас с собой.", first);
            Assert.Contains("[Floor5Button] 5 (недоступна)", first);
            // While choices are offered there is no continue button, so the dialogue moves on only
            // through a choice.
            Assert.DoesNotContain("[ContinueDialogueButton]", first);

            string revealed = game.Do("click Choice1Button");
            Assert.Contains("RequestText: Этот свиток... надо сдать... туда, где его не съедят.", revealed);
            Assert.Contains("ItemNameText: Древний свиток", revealed);
            Assert.DoesNotContain("[Choice0Button]", revealed);

            // A floor chosen before the item is returned gives a hint instead of a trip.
            Assert.Contains("ResultText: Сначала верните предмет посетителю.", game.Do("click Floor5Button"));
            // The trailing newline checks that the panel button has no unavailable mark, so the
            // panel can be opened again. Carriage returns are dropped so the check holds with
            // either line ending.
            Assert.Contains("[OpenPanelButton] Панель лифта\n", game.Do("screen").Replace("\r", string.Empty));

            string answered = game.Do("click ReturnItemButton", "click Floor5Button");
            Assert.DoesNotContain("ItemNameText", answered);
            Assert.Contains("ResultText: Сколько... старых... мыслей. Спасибо.", answered);
            Assert.Contains("VoiceSource: BrainEaterHappy", answered);
        }

        [Fact]
        public void TheElevatorPanelOpensForAChoiceAndTheTripRunsThroughDoorsAndMovement()
        {
            using var game = new TestGame();
            game.Play();
            string open = game.Do("click StartShiftButton", "click ReturnItemButton", "click OpenPanelButton");
            Assert.Contains("ElevatorStateText: Выберите этаж", open);
            Assert.Contains("[Floor3Button] 3", open);

            string closing = game.Do("click Floor3Button");
            // Floor buttons vanish once a trip starts, so a second click is answered as a missing
            // button.
            Assert.DoesNotContain("[Floor3Button]", closing);
            Assert.Contains("[OpenPanelButton] Панель лифта (недоступна)", closing);
            Assert.Contains("ElevatorStateText: Двери закрываются", closing);
            Assert.Contains("Нет видимой кнопки Floor3Button.", game.Do("click Floor3Button"));

            // The phases run 1.1 s of closing, then 2 s of movement with no floor shown, then 1.1
            // s of opening onto the floor.
            string moving = game.Do("wait 1.1");
            Assert.Contains("ElevatorStateText: Движение на этаж 3", moving);
            Assert.Contains("FloorIndicatorText: —", moving);
            string opening = game.Do("wait 2");
            Assert.Contains("ElevatorStateText: Двери открываются", opening);
            Assert.Contains("FloorIndicatorText: 3", opening);
            string next = game.Do("wait 1.1");
            Assert.Contains("ElevatorStateText: Выберите этаж", next);
            Assert.Contains("VisitorNameText: Ваахи Ррун", next);
        }

        [Fact]
        public void TheNightPaysHousingAndTheChosenNeedsOrRefusesWhenMoneyIsShort()
        {
            using var game = new TestGame();
            game.WriteSave(day: 2, balance: 15, waitingForPayment: true);
            game.Play();

            string chosen = game.Do("click Need0Button");
            Assert.Contains("Need0Text: Еда: 2/2, цена 10, оплатить", chosen);
            // Housing 10 plus the chosen food 10 makes 20, more than the balance of 15.
            Assert.Contains("TotalText: К оплате: 20 (жильё 10), баланс: 15", chosen);

            // A refused payment keeps the day at 2 and keeps food chosen, so the next click on it
            // clears the choice.
            string refused = game.Do("click NextDayButton");
            Assert.Contains("ErrorText: Недостаточно денег для оплаты дня.", refused);
            Assert.Contains("DayText: День 2 из 7", refused);

            // With food cleared only housing is paid: 15 - 10 = 5. Each unpaid need loses one
            // cell: food 2 to 1, heat 3 to 2.
            string paid = game.Do("click Need0Button", "click NextDayButton");
            Assert.Contains("DayText: День 3 из 7", paid);
            Assert.Contains("BalanceText: Баланс: 5", paid);
            Assert.Contains("Need0Text: Еда: 1/2", paid);
            Assert.Contains("Need1Text: Тепло: 2/3", paid);
            Assert.Contains("[StartShiftButton]", paid);
            Assert.DoesNotContain("ErrorText", paid);
            Assert.Contains("\"currentDay\": 3", File.ReadAllText(game.SavePath));
        }

        [Fact]
        public void EndingsEvictKillOrReleaseThePlayerAndRestartOrLeaveToTheMenu()
        {
            using var game = new TestGame();
            game.WriteSave(day: 2, balance: 5, waitingForPayment: true);
            game.Play();
            // A balance of 5 cannot cover housing 10, so the run ends in eviction and the save
            // file is deleted.
            Assert.Contains("EndingText: Вы не смогли оплатить жильё. / Вас выселили.", game.Do("click NextDayButton"));
            Assert.False(File.Exists(game.SavePath));

            // Food at 1 and unpaid drains to 0, which ends the run in death even with money to
            // spare.
            game.WriteSave(day: 2, balance: 50, waitingForPayment: true, food: 1);
            game.Play();
            Assert.Contains("EndingText: Вы погибли. / Причина: Еда.", game.Do("click NextDayButton"));

            // Paying day 7 ends the run alive. 50 less housing 10 leaves 40.
            game.WriteSave(day: 7, balance: 50, waitingForPayment: true);
            game.Play();
            Assert.Contains("EndingText: Вы пережили семь дней. / Итоговый баланс: 40", game.Do("click NextDayButton"));

            string restarted = game.Do("click RestartButton", "wait 2");
            Assert.Contains("DayText: День 1 из 7", restarted);
            Assert.Contains("BalanceText: Баланс: 50", restarted);

            // On day 7 the eviction ending still comes first when housing cannot be paid.
            game.WriteSave(day: 7, balance: 5, waitingForPayment: true);
            game.Play();
            Assert.Contains("Сцена: MainMenu", game.Do("click NextDayButton", "click EndingMainMenuButton", "wait 2"));
        }

        [Fact]
        public void TheSaveFileIsWrittenAsJsonAtEachStep()
        {
            using var game = new TestGame();
            Assert.Contains("[Log] Игра сохранена: " + game.SavePath, game.Play());
            string newRun = File.ReadAllText(game.SavePath);
            Assert.Contains("\"version\": 1", newRun);
            Assert.Contains("\"currentDay\": 1", newRun);
            Assert.Contains("\"waitingForPayment\": false", newRun);
            Assert.Contains("\"id\": \"heat\"", newRun);

            // 61 s runs out the 60 s shift. With no visitor served the balance stays 50, and the
            // save now waits for payment.
            game.Do("click StartShiftButton", "wait 61");
            string afterShift = File.ReadAllText(game.SavePath);
            Assert.Contains("\"waitingForPayment\": true", afterShift);
            Assert.Contains("\"balance\": 50", afterShift);
        }

        [Fact]
        public void AudioLivesAcrossScenesFadesMusicPlaysCuesAndKeepsItsSettings()
        {
            using var game = new TestGame();
            game.Start();
            AudioManager manager = AudioManager.Instance;
            Assert.NotNull(manager);
            Assert.Contains("SfxSource: UIButtonClick", game.Do("click PlayButton"));
            game.Do("wait 2");
            Assert.Same(manager, AudioManager.Instance);

            string shift = game.Do("click StartShiftButton");
            Assert.Contains("MusicSource: ElevatorTrack01", shift);
            Assert.Contains("VoiceSource: MetamorphSpeak", shift);
            Assert.Contains("SfxSource: VisitorEnter", shift);
            Assert.Contains("SfxSource: UIButtonClick", shift);
            // After 2 s the music has faded up to its 0.75 volume.
            Assert.Contains("Музыка: ElevatorTrack01, громкость 0.75", game.Do("wait 2"));

            game.Do("click PauseButton", "slider MusicSlider 0.3", "slider MasterSlider 0.5", "click MuteButton");
            // The settings outlive a restart: music 0.30 and muted. While muted the master level
            // reads 0.00, though the stored value stays 0.5.
            Assert.Contains("Музыка: нет, громкость 0.30; общая громкость 0.00, звук выключен", game.Start());
            Assert.Equal(0.5f, AudioManager.Instance.MasterVolume);
        }

        [Fact]
        public void PauseStopsTimeUntilContinueAndOffersVolumesMuteAndTheMenu()
        {
            using var game = new TestGame();
            game.Play();
            game.Do("click StartShiftButton", "wait 1");
            string paused = game.Do("click PauseButton", "wait 5");
            // One second of the shift has run, and the five paused seconds add nothing to the
            // timer.
            Assert.Contains("TimerText: 00:59", paused);
            Assert.Contains("[ResumeButton] Продолжить", paused);
            Assert.Contains("VoiceSlider = 1.00", paused);
            Assert.Equal(0f, Time.timeScale);

            string resumed = game.Do("key escape", "wait 1");
            Assert.DoesNotContain("[ResumeButton]", resumed);
            Assert.Contains("TimerText: 00:58", resumed);

            Assert.Contains("[ResumeButton]", game.Do("key escape"));
            Assert.Contains("[MuteButton] ЗВУК: ВЫКЛ", game.Do("click MuteButton"));
            Assert.Contains("[MuteButton] ЗВУК: ВКЛ", game.Do("click MuteButton"));
            // Leaving to the menu from pause must put Time.timeScale back to 1. It is process-wide
            // and would otherwise stop time in later tests.
            Assert.Contains("Сцена: MainMenu", game.Do("click PauseMainMenuButton", "wait 2"));
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void TheHandbookTurnsPagesBetweenDisabledEndsWithSounds()
        {
            using var game = new TestGame();
            game.Play();
            string first = game.Do("click OpenHandbookButton");
            Assert.Contains("HandbookTitleText: Правила лифтёра", first);
            Assert.Contains("HandbookIllustration: картинка ElevatorPanel", first);
            Assert.Contains("HandbookPageText: 1 / 3", first);
            Assert.Contains("Кнопка PreviousPageButton недоступна.", game.Do("click PreviousPageButton"));

            string second = game.Do("click NextPageButton");
            Assert.Contains("HandbookTitleText: Этажи станции", second);
            // Page 2 has no illustration, so none is shown.
            Assert.DoesNotContain("HandbookIllustration", second);
            Assert.Contains("SfxSource: HandbookPageTurn", second);

            string last = game.Do("click NextPageButton");
            Assert.Contains("HandbookPageText: 3 / 3", last);
            Assert.Contains("[NextPageButton] > (недоступна)", last);

            Assert.DoesNotContain("HandbookTitleText", game.Do("click CloseHandbookButton"));
            // Reopening the handbook plays the chapter sound, not the page one.
            Assert.Contains("SfxSource: HandbookChapterTurn", game.Do("click OpenHandbookButton"));
        }

        [Fact]
        public void WindowsAreDraggedByTheirTitleBarInsideTheirAreaAndComeToTheFront()
        {
            using var game = new TestGame();
            game.Play();
            string both = game.Do("click OpenHandbookButton", "click StartShiftButton", "click OpenPanelButton");
            Assert.Contains("Окна (спереди назад): HandbookWindow (-400, 0), ElevatorPanel (500, 0)", both);

            // Dragging by the title bar moves the panel and brings it in front of the handbook.
            Assert.Contains("Окна (спереди назад): ElevatorPanel (400, 100), HandbookWindow (-400, 0)", game.Do("drag ElevatorPanelTitleBar 1360 640"));
            // A drag far outside the area is held at its edge, here (650, -100).
            Assert.Contains("Окна (спереди назад): ElevatorPanel (650, -100), HandbookWindow (-400, 0)", game.Do("drag ElevatorPanelTitleBar 3000 0"));
        }

        [Fact]
        public void QuitClosesTheGameAndCommunityOpensItsPage()
        {
            using var game = new TestGame();
            game.Start();
            Assert.Contains("[URL] https://community.example/studio", game.Do("click CommunityButton"));
            Assert.Contains("[Quit] Приложение закрыто.", game.Do("click QuitButton"));
            // The quit is recorded in the host's flag, which the test reads after the click.
            Assert.True(Host.QuitRequested);
        }
    }
}
