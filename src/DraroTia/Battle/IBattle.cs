namespace DraroTia.Battle
{
    /// <summary>
    /// What skills and battle heroes may call on the running battle (Battle implements it).
    /// </summary>
    public interface IBattle
    {
        void SkillDamage(BattleHeroData hero, int dmgtype, int dmg, bool CanMiss);
        void Heal(BattleHeroData hero, int heal, int src);
        void LoseEnergy(BattleHeroData hero, int val, int auto = 0);
        void EarnEnergy(BattleHeroData hero, int val, int auto = 0);
        void AddBuff(BattleHeroData hero, int buffID);
        bool HasBuff(BattleHeroData hero, int bufftypeid);
        DeltaData GetAttribAdjust(BattleHeroData hero, string key);
    }
}
