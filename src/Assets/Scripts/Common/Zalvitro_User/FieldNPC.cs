using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// フィールド上のNPC
/// FieldMap が NPC タイルの位置に生成し、タップされたらトリガーIDを通知する
/// </summary>
public class FieldNPC : MonoBehaviour
{
	#region SerializeField
	/// <summary>
	/// NPCの見た目（フラグで表示・非表示を切りかえる）
	/// </summary>
	[SerializeField]
	private GameObject m_viewObject;

	/// <summary>
	/// タップ判定
	/// </summary>
	[SerializeField]
	private Button m_button;
	#endregion

	#region Variables
	private RectTransform m_rectTransform;
	private bool m_isView = true;
	#endregion

	#region Properties
	/// <summary>
	/// マップで設定されたイベントトリガーID（トリガーが無ければ負の値）
	/// </summary>
	public int triggerKey { get; set; } = -1;

	/// <summary>
	/// タップされたとき（引数はトリガーID）
	/// </summary>
	public System.Action<int> cb_onPress { get; set; }

	public RectTransform rectTransform
	{
		get
		{
			if (m_rectTransform == null)
			{
				m_rectTransform = transform as RectTransform;
			}
			return m_rectTransform;
		}
	}
	#endregion

	#region other methods
	/// <summary>
	/// 初期化（triggerKey と cb_onPress を設定した後に呼ぶ）
	/// </summary>
	public void Init()
	{
		if (m_button)
		{
			m_button.onClick.RemoveListener(OnPress);
			m_button.onClick.AddListener(OnPress);
		}
		SetViewState(true);
	}

	/// <summary>
	/// オブジェクトごと有効・無効にする
	/// </summary>
	public void SetActive(bool _active)
	{
		GameObjectUtil.SetActiveWhenNeeded(gameObject, _active);
	}

	/// <summary>
	/// 見た目の表示状態を切りかえる（非表示の間はタップを受け付けない）
	/// </summary>
	public void SetViewState(bool _state)
	{
		m_isView = _state;
		if (m_viewObject)
		{
			GameObjectUtil.SetActiveWhenNeeded(m_viewObject, _state);
		}
		if (m_button)
		{
			m_button.interactable = _state && triggerKey >= 0;
		}
	}

	/// <summary>
	/// タップされた
	/// </summary>
	public void OnPress()
	{
		if (!m_isView)
		{
			return;
		}
		if (triggerKey < 0)
		{
			return;
		}
		NullCheckUtil.Execute_Action(cb_onPress, triggerKey);
	}
	#endregion
}
