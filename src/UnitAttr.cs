using Newtonsoft.Json;
/// <summary>
/// 描述一种兵种的数据结构
/// </summary>
[System.Serializable]
public class UnitAttr {
    /// <summary>
    /// 兵的最大生命值
    /// </summary>
    [JsonProperty(Required = Required.Always)]
    public int mHP;
    /// <summary>
    /// 每次子弹打中后，受到的伤害
    /// </summary>
    [JsonProperty(Required = Required.Always)]
    public int mDmgPerShot;
    /// <summary>
    /// 购买此种类型兵的费用
    /// </summary>
    [JsonProperty(Required = Required.Always)]
    public int mUnitCost;
    /// <summary>
    /// 升级增加的子弹数量+子弹伤害值相关的费用
    /// </summary>
    [JsonProperty(Required = Required.Always)]
    public int mUpgradeCost;
}
