/*
 * Exposes the world position of a serialized locator transform.
 */
using UnityEngine;

public class GachaRotateObj : MonoBehaviour {
  [SerializeField]
  //ガチャキャラの座標
  private Transform m_locater = null;
  public Vector3 GetLocaterPos { get { return m_locater.position; } }
}
