using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MissionJoinTests
{
    private static T Make<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    [Fact]
    public void ExplainScreenShowsTheMissionThatPlayMissionNames()
    {
        Environment.SetEnvironmentVariable("UNITY_PREFS", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));
        UnityHost.Reset();
        PlayerPrefs.SetInt("PlayMission", 2);
        MissionExplainUI explain = null;
        UnityHost.RegisterScene("MissionJoin", delegate
        {
            MissionManager manager = Make<MissionManager>("MissionManager");
            manager.subRuleExplainStr[0] = "{0} : {1}";
            foreach (string title in new[] { "First", "Second", "Third" })
            {
                Mission mission = Make<Mission>(title);
                mission.strTitle = title;
                mission.level = manager.MissionList.Count + 1;
                manager.MissionList.Add(mission);
            }
            explain = Make<MissionExplainUI>("MissionExplainUI");
            explain.titleLabel = Make<UILabel>("Title");
            explain.startBtn = Make<UIButton>("Start");
            explain.closeBtn = Make<UIButton>("Close");
            for (int i = 0; i < 3; i++)
            {
                explain.starSprite[i] = Make<UISprite>("Star" + i);
                explain.subMissionLabel[i] = Make<UILabel>("Goal" + i);
            }
        });

        UnityHost.LoadScene("MissionJoin");
        UnityHost.Step(1);

        Assert.Empty(UnityHost.Errors);
        Assert.Equal("Second", explain.titleLabel.text);
        Assert.Equal(2, MissionManager.Instance.Mission.level);
    }
}
