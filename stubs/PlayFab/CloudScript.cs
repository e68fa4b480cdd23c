// Stand-in for the title's PlayFab cloud script (part of the game's server): the functions that the
// game's PlayFabServer executes, as plain C# on the in-process TitleServer. Not the maker's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlayFab
{
    public static class CloudScript
    {
        public static object Run(string playFabId, string function, IDictionary<string, object> args)
        {
            object result = Call(playFabId, function, args);
            TitleServer.Save();
            return result;
        }

        static object Call(string playFabId, string function, IDictionary<string, object> args)
        {
            TitleServer.Account a = TitleServer.Find(playFabId);
            switch (function)
            {
                case "AddFragments":
                    return TitleServer.ModifyUses(playFabId, (string)args["ItemInstanceId"], Convert.ToInt32(args["Count"]));

                case "BuyFragments":
                    // The price is paid in medals, then the cards are granted.
                    TitleServer.AddCurrency(playFabId, "MD", -Convert.ToInt32(args["Price"]));
                    return TitleServer.Grant(a, (string)args["ItemId"], Convert.ToInt32(args["Count"]));

                case "BuyBundle":
                    TitleServer.AddCurrency(playFabId, "HD", -Convert.ToInt32(args["Price"]));
                    var granted = new List<PlayFab.ClientModels.ItemInstance>();
                    foreach (var item in (IDictionary<string, int>)args["Items"])
                    {
                        bool consumable = TitleServer.Item(item.Key).Consumable != null;
                        for (int i = 0; i < (consumable ? 1 : item.Value); i++) granted.AddRange(TitleServer.Grant(a, item.Key, consumable ? item.Value : 0));
                    }
                    int medals = Convert.ToInt32(args["Medals"]);
                    if (medals > 0) TitleServer.AddCurrency(playFabId, "MD", medals);
                    return granted;

                case "UpdateDailyScore":
                    int score = Convert.ToInt32(args["Score"]);
                    TitleServer.UpdateStatistics(playFabId, new List<PlayFab.ClientModels.StatisticUpdate> { new PlayFab.ClientModels.StatisticUpdate { StatisticName = "DailyScore", Value = score } });
                    return score;

                case "LevelUp":
                    // The level-up chest: gold every GoldChestLevel levels, silver every
                    // SilverChestLevel, bronze otherwise.
                    int level = Convert.ToInt32(args["Level"]);
                    var economy = System.Text.Json.JsonDocument.Parse(TitleServer.TitleInfo.TitleData["Economy"]).RootElement;
                    string chest = level % economy.GetProperty("GoldChestLevel").GetInt32() == 0 ? "GoldChest"
                        : level % economy.GetProperty("SilverChestLevel").GetInt32() == 0 ? "SilverChest" : "BronzeChest";
                    return TitleServer.Grant(a, chest);

                default:
                    // An unknown function name makes the whole call fail through the error
                    // callback here. PlayFab instead answers with a successful
                    // ExecuteCloudScriptResult whose Error field reports CloudScriptNotFound.
                    throw new PlayFabException("CloudScriptNotFound", "No cloud script function " + function);
            }
        }
    }
}
