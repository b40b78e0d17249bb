/// <summary>
/// バトルアイテムの効果を他のバトルシステムに適応するためのクラスです
///
/// 設計上、バトル中に効果を発揮する想定のアイテム効果を記述しております。
/// フィールド中に効果を発揮するアイテム効果を記述したい、場合は
/// ツール的な実装で対応すべきと判断しております。
///
/// FieldItemEffectAdaptationクラスを改修すべき、と考えております
/// BattleItemEffectAdaptationクラスの新設は避けるべき、と考えております。
/// 2017-06-23
/// </summary>
public static class BattleItemEffectAdaptation
{
  /// <summary>
  /// アイテム使用時の適応データを取得します
  /// </summary>
  public static AdaptationData GetUsedItemAdaptationData(int _itemId, int _useCount)
  {
    // The result starts out empty: target defaults to None, the first member of the enum, both
    // heal amounts are zero and buffData is null, so every path that skips the switch returns an
    // effect-free result.
    AdaptationData adptData = new AdaptationData();

    GameData.ItemData itemData =
      DB.GetItemData(_itemId);

    // An item id with no database entry returns that empty result instead of throwing, so a caller
    // sees the failure only as target being None.
    if(itemData == null){
      return adptData;
    }

    // Only the HP and shield heal categories scale with _useCount. For any other category, a count
    // above one is only logged as an error and processing continues.
    if( itemData.useCategory == GameClass.eItemUseCategory.BattleAndFieldHeal  ||  
        itemData.useCategory == GameClass.eItemUseCategory.BattleAndFieldShieldHeal
    ){
      // ok
    }else if( _useCount > 1 ){
      UnityEngine.Debug.LogError(
          "HP回復、シールド回復　以外での複数個数消費は未対応 " + itemData.useCategory );
    }

    switch( itemData.useCategory ){
    // The heal amount is effectValue times the count. For example, effectValue 50 with _useCount 3
    // gives healPoint 150, while healShieldPoint and buffData keep their defaults.
    case GameClass.eItemUseCategory.BattleAndFieldHeal:
      adptData.target = eAdaptationTarget.PlayerStatus;
      adptData.healPoint = itemData.effectValue * _useCount;
      break;
    case GameClass.eItemUseCategory.BattleAndFieldShieldHeal:
      adptData.target = eAdaptationTarget.PlayerStatus;
      adptData.healShieldPoint = itemData.effectValue * _useCount;
      break;
    // Each buff case copies effectValue into one change field and effectValue2 into enableSec, and
    // tags the buff with the Item category. _useCount is not used here, so stacking several items
    // yields a single buff.
    case GameClass.eItemUseCategory.BattleAtkChange:
      adptData.target = eAdaptationTarget.PlayerStatus;
      adptData.buffData = new BattleBuffModel.BattleBuffData{
        changeAtkPercent = itemData.effectValue,
        buffCategory = BattleBuffModel.eBuffCategory.Item,
        buffTarget = BuffData.eBuffTarget.Player,
        enableSec = itemData.effectValue2,
      };
      break;
    case GameClass.eItemUseCategory.BattleDefChange:
      adptData.target = eAdaptationTarget.PlayerStatus;
      adptData.buffData = new BattleBuffModel.BattleBuffData{
        changeDefPercent = itemData.effectValue,
        buffCategory = BattleBuffModel.eBuffCategory.Item,
        buffTarget = BuffData.eBuffTarget.Player,
        enableSec = itemData.effectValue2,
      };
      break;
    case GameClass.eItemUseCategory.BattleSpeedChange:
      adptData.target = eAdaptationTarget.PlayerStatus;
      adptData.buffData = new BattleBuffModel.BattleBuffData{
        changeTimeScale = itemData.effectValue,
        buffCategory = BattleBuffModel.eBuffCategory.Item,
        buffTarget = BuffData.eBuffTarget.Player,
        enableSec = itemData.effectValue2,
      };
      break;
    // The enemy cases mirror the player ones, but they set both target and buffTarget to the enemy
    // side. A new category has to keep these two fields consistent.
    case GameClass.eItemUseCategory.BattleEnemyAtkChange:
      adptData.target = eAdaptationTarget.EnemyStatus;
      adptData.buffData = new BattleBuffModel.BattleBuffData
      {
        changeAtkPercent = itemData.effectValue,
        buffCategory = BattleBuffModel.eBuffCategory.Item,
        buffTarget = BuffData.eBuffTarget.Enemy,
        enableSec = itemData.effectValue2,
      };
      break;
    case GameClass.eItemUseCategory.BattleEnemyDefChange:
      adptData.target = eAdaptationTarget.EnemyStatus;
      adptData.buffData = new BattleBuffModel.BattleBuffData
      {
        changeDefPercent = itemData.effectValue,
        buffCategory = BattleBuffModel.eBuffCategory.Item,
        buffTarget = BuffData.eBuffTarget.Enemy,
        enableSec = itemData.effectValue2,
      };
      break;
    case GameClass.eItemUseCategory.BattleEnemySpeedChange:
      adptData.target = eAdaptationTarget.EnemyStatus;
      adptData.buffData = new BattleBuffModel.BattleBuffData
      {
        changeTimeScale = itemData.effectValue,
        buffCategory = BattleBuffModel.eBuffCategory.Item,
        buffTarget = BuffData.eBuffTarget.Enemy,
        enableSec = itemData.effectValue2,
      };
      // A category without a case here falls out of the switch with the default result, so it is
      // silently treated as having no battle effect.
      break;
    }

    return adptData;
  }

  /// <summary>
  /// 効果適応先
  /// </summary>
  public enum eAdaptationTarget
  {
    /// <summary>
    /// None is the default value of the target field, which is what unknown items and unhandled
    /// categories come back with.
    /// </summary>
    None,
    /// <summary>
    /// 敵のステータスに適応
    /// </summary>
    EnemyStatus,
    /// <summary>
    /// プレイヤーのステータスに適応
    /// </summary>
    PlayerStatus,
  }

  /// <summary>
  /// 適応データ
  /// </summary>
  public class AdaptationData
  {
    /// <summary>
    /// 効果適応先
    /// </summary>
    public eAdaptationTarget target;
    /// <summary>
    /// プレイヤーへの回復
    /// </summary>
    public int healPoint = 0;
    /// <summary>
    /// プレイヤーへのシールド回復
    /// </summary>
    public int healShieldPoint = 0;
    /// <summary>
    /// 適応対象にかける効果(バフ/デバフ)
    /// </summary>
    public BattleBuffModel.BattleBuffData buffData;
  }
}
