/*
 * Shows one of three egg objects for a colour code; each is active only when the code matches it,
 * so values outside 1 to 3 hide all three.
 */
using UnityEngine;

public class GachaEggColor : MonoBehaviour {
  //エッグ種類
  public enum eEggColor {
    White  = 1,
    Silver = 2,
    Gold = 3,
  }

  [SerializeField]
  private GameObject m_objWhiteEgg = null;
  [SerializeField]
  private GameObject m_objShilverEgg = null;
  [SerializeField]
  private GameObject m_objGoldEgg = null;
  
  public void SetEggColor(int _color) {
    m_objWhiteEgg.SetActive(_color == (int)eEggColor.White);
    m_objShilverEgg.SetActive(_color == (int)eEggColor.Silver);
    m_objGoldEgg.SetActive(_color == (int)eEggColor.Gold);
  }
}
