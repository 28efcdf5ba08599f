using System.Xml.Serialization;
namespace Game.Config
{
	/// <summary>
	/// Config row for lottery settings. The switch "active" is an int rather than a bool, which
	/// keeps whatever form the source data uses.
	/// </summary>
	public class LotteryCustomInfo
	{
		public LotteryCustomInfo()
		{
		}
		/// <summary>
		/// 自定义配置
		/// </summary>
		public int id { get; set; }
		/// <summary>
		/// 数量
		/// </summary>
		public int num { get; set; }
		/// <summary>
		/// 抽奖物品
		/// </summary>
		public int lootid { get; set; }
		/// <summary>
		/// 激活开关
		/// </summary>
		public int active { get; set; }
		/// <summary>
		/// 抽奖文件类型
		/// </summary>
		public int lotterytype { get; set; }
	}
    /// <summary>
    /// Config row for equipment upgrade levels. The property "required" is prefixed with @ because
    /// required is a C# keyword; the serialized name stays required.
    /// </summary>
    public class EquipEnhanceInfo
    {
        public EquipEnhanceInfo()
        {
        }
        /// <summary>
        /// 切割进阶等级
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 部位类型
        /// </summary>
        public int rank { get; set; }
        /// <summary>
        /// 进阶阶层
        /// </summary>
        public int grade { get; set; }
        /// <summary>
        /// 属性消耗
        /// </summary>
        public int @required { get; set; }
    }
}
