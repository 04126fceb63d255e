using System;
using System.IO;
using CosmoLift.Needs;
using UnityEngine;

namespace CosmoLift.SaveSystem
{
    /// <summary>
    /// Controls one local save file for the current run.
    /// </summary>
    public static class RunSaveService
    {
        private const string SaveFileName = "run-save.json";

        /// <summary>
        /// Absolute path to the save file on this device.
        /// </summary>
        public static string SavePath => Path.Combine(
            Application.persistentDataPath,
            SaveFileName);

        /// <summary>
        /// Indicates whether this device has a local save.
        /// </summary>
        public static bool HasSave => File.Exists(SavePath);

        /// <summary>
        /// Stores the current workday, wallet and daily needs.
        /// </summary>
        /// <param name="runState">
        /// Source of the current workday and balance.
        /// </param>
        /// <param name="paymentPlan">
        /// The current daily needs.
        /// </param>
        /// <param name="waitingForPayment">
        /// Indicates whether the player waits at the desk.
        /// </param>
        public static void Save(RunState runState, DailyPaymentPlan paymentPlan, bool waitingForPayment = false)
        {
            if (runState == null)
            {
                throw new ArgumentNullException(nameof(runState));
            }
            if (paymentPlan == null)
            {
                throw new ArgumentNullException(nameof(paymentPlan));
            }

            NeedSaveData[] needs =
                new NeedSaveData[paymentPlan.Needs.Count];

            for (int index = 0; index < paymentPlan.Needs.Count; index++)
            {
                NeedState runtimeNeed =
                    paymentPlan.Needs[index];

                needs[index] = new NeedSaveData
                {
                    id = runtimeNeed.Definition.SaveId,
                    currentCells = runtimeNeed.CurrentCells
                };
            }

            RunSaveData data = new RunSaveData
            {
                version = 1,
                currentDay = runState.CurrentDay,
                balance = runState.Wallet.Balance,
                waitingForPayment = waitingForPayment,
                needs = needs
            };

            string json = JsonUtility.ToJson(data, true);

            try
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(SavePath, json);
                Debug.Log("Игра сохранена: " + SavePath);
            }
            catch (Exception exception)
            {
                Debug.LogError(
                    "Не удалось сохранить игру: " + exception.Message);
            }
        }

        /// <summary>
        /// Reads the local save when one exists.
        /// </summary>
        /// <param name="data">
        /// The loaded save, or null when it cannot be used.
        /// </param>
        public static bool TryLoad(out RunSaveData data)
        {
            data = null;

            if (!File.Exists(SavePath))
            {
                return false;
            }

            try
            {
                string json = File.ReadAllText(SavePath);
                data = JsonUtility.FromJson<RunSaveData>(json);

                if (data == null)
                {
                    Debug.LogWarning(
                        "Файл сохранения пуст или повреждён.");
                    return false;
                }

                if (data.version != 1)
                {
                    Debug.LogWarning(
                        "Версия сохранения " + data.version +
                        " не поддерживается.");
                    data = null;
                    return false;
                }

                return true;
            }
            catch (Exception exception)
            {
                Debug.LogError(
                    "Не удалось загрузить сохранение: " + exception.Message);
                data = null;
                return false;
            }
        }

        /// <summary>
        /// Applies saved cell values to the current needs.
        /// </summary>
        /// <param name="paymentPlan">
        /// The plan whose needs receive the saved values.
        /// </param>
        /// <param name="data">The saved values.</param>
        public static void RestoreNeeds(DailyPaymentPlan paymentPlan, RunSaveData data)
        {
            if (paymentPlan == null || data?.needs == null)
            {
                return;
            }

            foreach (NeedState runtimeNeed in paymentPlan.Needs)
            {
                string saveId = runtimeNeed.Definition.SaveId;

                foreach (NeedSaveData savedNeed in data.needs)
                {
                    if (savedNeed == null || savedNeed.id != saveId)
                    {
                        continue;
                    }

                    runtimeNeed.RestoreCells(savedNeed.currentCells);
                    break;
                }
            }
        }

        /// <summary>
        /// Removes the local save from this device.
        /// </summary>
        public static void Delete()
        {
            try
            {
                if (File.Exists(SavePath))
                {
                    File.Delete(SavePath);
                }
            }
            catch (Exception exception)
            {
                Debug.LogError(
                    "Не удалось удалить сохранение: " + exception.Message);
            }
        }
    }
}
