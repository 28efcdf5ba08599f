namespace Game.Config
{
    /// <summary>
    /// Config row for a rank (quality). Heroes, skills and items all take their colour and name
    /// from these rows.
    /// </summary>
    public class RankInfo
    {
        public int rank { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Hex colour without '#', used in rich text.
        /// </summary>
        public string color { get; set; }
        public int sign_bg { get; set; }
        public int sign_icon { get; set; }
        /// <summary>
        /// Skill grade (气海) of heroes at this rank, 1 to 10.
        /// </summary>
        public int skill_grade { get; set; }
        /// <summary>
        /// Level cap of heroes at this rank.
        /// </summary>
        public int grade_limit { get; set; }
        /// <summary>
        /// Highest enhance grade of equipment at this rank; 0 means it cannot be enhanced.
        /// </summary>
        public int enhance_limit { get; set; }
        /// <summary>
        /// Heroes of the same group and rank used up by a quick rank-up from this rank; 0 means
        /// none is possible.
        /// </summary>
        public int rankup_num { get; set; }
    }

    /// <summary>
    /// Config row for a hero at one rank. A hero group has one row per rank it can reach, and
    /// ranking up moves a hero to the next row of its group.
    /// </summary>
    public class HeroInfo
    {
        public int id { get; set; }
        public int group { get; set; }
        public int rank { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Camp 1 to 4 (东西南北), the lottery camp pools.
        /// </summary>
        public int camp { get; set; }
        /// <summary>
        /// Weapon type, a DamageTypeDefine code; skills of this category fit the hero.
        /// </summary>
        public int type { get; set; }
        public int icon { get; set; }
        /// <summary>
        /// 金句
        /// </summary>
        public string dialogue { get; set; }
        public int hp_init { get; set; }
        public int hp_grow { get; set; }
        public int attack_init { get; set; }
        public int attack_grow { get; set; }
        public int defend_init { get; set; }
        public int defend_grow { get; set; }
        public int agi_init { get; set; }
        public int agi_grow { get; set; }
        public int str_init { get; set; }
        public int str_grow { get; set; }
        public int mag_init { get; set; }
        public int mag_grow { get; set; }
    }

    /// <summary>
    /// Config row for a hero level: the growth ratio at that level and the costs of reaching it.
    /// A row with a dust (soul) cost is a grade-up level.
    /// </summary>
    public class HeroGradeInfo
    {
        public int level { get; set; }
        public float grow_ratio { get; set; }
        public int cost_money { get; set; }
        public int cost_hero_exp { get; set; }
        public int cost_dust { get; set; }
    }

    /// <summary>
    /// Config row for a sect grade: the sect exp that takes the sect from grade - 1 to grade.
    /// </summary>
    public class SectGradeInfo
    {
        public int grade { get; set; }
        public int cost_sect_exp { get; set; }
    }
}
