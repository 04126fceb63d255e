using System;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;

// Fills an XboxCloudSettings asset from the JSON file named on the command line, as Unity fills an asset.
var settings = ScriptableObject.CreateInstance<XboxCloudSettings>();
JsonUtility.FromJsonOverwrite(File.ReadAllText(args[0]), settings);

Console.WriteLine("EnablePurchaseValidation: " + settings.EnablePurchaseValidation);
Console.WriteLine("CloudCodeModuleName: " + settings.CloudCodeModuleName);
Console.WriteLine("ServiceTicketFunctionName: " + settings.ServiceTicketFunctionName);
Console.WriteLine("ValidatePurchaseFunctionName: " + settings.ValidatePurchaseFunctionName);
