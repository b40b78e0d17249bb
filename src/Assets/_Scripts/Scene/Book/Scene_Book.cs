/*
 * Loads the "Book" prefab from Prefabs through ResourceManager and instantiates it under this
 * scene, then waits for it and for the controller's own Load. Init runs the controller's Init
 * before the base Init. A back press passes the common-press check and then goes to the
 * controller's home action.
 */
using System.Collections;
using UnityEngine;


/// <summary>
/// 図鑑シーン
/// ※BookContoroller(Prefabs/Book)を生成し、Load → Init を渡す
/// </summary>
public class Scene_Book : SceneBase
{
	private BookContoroller m_book_controller;

	public override IEnumerator Load()
	{
		// ロードの前処理
		yield return base.Load();

		bool finish_book_view_load = false;

		ResourceManager.ResourceLoadQue<BookContoroller> book_controller_load
			= new ResourceManager.ResourceLoadQue<BookContoroller>("Prefabs", "Book",
			(_asset) => {
				m_book_controller = Object.Instantiate(_asset, transform);

				m_book_controller.gameObject.SetActive(true);
				finish_book_view_load = true;
			});

		Singleton<ResourceManager>.Instance.Load(book_controller_load);

		// The load reports back through a callback, so this waits a frame at a time.
		// m_book_controller stays null until the flag is set.
		while(!finish_book_view_load)
		{
			yield return null;
		}

		yield return m_book_controller.Load();
	}

	public override IEnumerator Init()
	{
		yield return m_book_controller.Init();

		yield return base.Init();
	}

	protected override bool OnPushBackButton()
	{
		if (!ConditionForButtonPressUtil.CanCommonPress(transform))
		{
			return false;
		}

		m_book_controller.OnPressHome();
		return false;
	}
}
