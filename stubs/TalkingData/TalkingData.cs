// Stand-in for the TalkingData analytics SDK: records each call (printed, and kept in
// TalkingDataGA.Calls); nothing is sent.
using System;
using System.Collections.Generic;

public enum AccountType
{
    TYPE1 = 11
}

public static class TalkingDataGA
{
    public static readonly List<string> Calls = new List<string>();

    public static void OnStart(string appId, string channelId)
    {
        Record("OnStart " + appId + " " + channelId);
    }

    public static void OnEnd()
    {
        Record("OnEnd");
    }

    internal static void Record(string call)
    {
        Calls.Add(call);
        Console.WriteLine("[TalkingData] " + call);
    }
}

public class TDGAAccount
{
    readonly string accountId;

    TDGAAccount(string accountId)
    {
        this.accountId = accountId;
    }

    public static TDGAAccount SetAccount(string accountId)
    {
        TalkingDataGA.Record("SetAccount " + accountId);
        return new TDGAAccount(accountId);
    }

    public void SetAccountName(string accountName)
    {
        TalkingDataGA.Record("SetAccountName " + accountId + " " + accountName);
    }

    public void SetAccountType(AccountType type)
    {
        TalkingDataGA.Record("SetAccountType " + accountId + " " + type);
    }

    public void SetGameServer(string gameServer)
    {
        TalkingDataGA.Record("SetGameServer " + accountId + " " + gameServer);
    }
}
