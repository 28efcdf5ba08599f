using Game.Config;
using DraroTia.Battle;

/// <summary>
/// Sets up the skill scripts: builds the script of every skill row once (SkillFactory), so a row
/// naming a missing SkillGp* class stops the start instead of a battle.
/// </summary>
public class ScriptMgr
{
    public static readonly ScriptMgr Instance = new ScriptMgr();

    public void Init()
    {
        foreach (SkillInfo info in ConfigMgr.Instance.GetSkillInfos().Values)
            SkillFactory.Instance.CreateSkill(info.script, info.id);
        LogHelper.Log("skill scripts checked");
    }
}
