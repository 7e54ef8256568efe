/*
 * Checks that CustomManager keeps its preferences in the file named by UNITY_PREFS without the key
 * names in plain text. It also checks that an unset key reads as "0" and that a value survives a
 * host reset.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class CustomManagerTests
{
    [Fact]
    public void EncryptedPrefsRoundTripAcrossRunsAndUnsetKeyReadsZero()
    {
        string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        // A fresh temp file per run keeps this test from reading values left by another run.
        Environment.SetEnvironmentVariable("UNITY_PREFS", prefs);
        UnityHost.Reset();
        new GameObject("CustomManager").AddComponent<CustomManager>();

        CustomManager.SetString("Fail_Gold", "3");
        Assert.Equal("3", CustomManager.GetString("Fail_Gold"));
        Assert.Equal("0", CustomManager.GetString("Fail_Coin"));
        Assert.DoesNotContain("Fail_Gold", File.ReadAllText(prefs));

        // A second run reads the file again.
        UnityHost.Reset();
        new GameObject("CustomManager").AddComponent<CustomManager>();
        Assert.Equal("3", CustomManager.GetString("Fail_Gold"));
    }
}
