/*
 * Shows one stage with its ID label, its title and a marker for its clear state, and reports
 * presses with the stage's four IDs. ChangeContent caches the IDs from the stage data, and each
 * display step then looks up text or state by stage ID. The two public press handlers use the
 * cached IDs with whatever callbacks the owning cell assigned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StageCellView : StageCellViewBase
{
	/// <summary>
	/// Init only sets this flag; the owning cell's getter reads it so Init runs once.
	/// </summary>
	private bool m_isInited = false;

	private	int		m_worldId;
	private	int		m_areaId;
	private	int		m_chapterId;
	private	int		m_stageId;

    [SerializeField]
    private TMPro.TextMeshProUGUI m_stageIdText;

    [SerializeField]
    private TMPro.TextMeshProUGUI m_stageTitle;

    [SerializeField]
    private GameObject[] m_clearStageObjects;
	
	public override System.Action<int,int,int,int>	cb_onSelect { get; set; }
	public override System.Action<int,int,int,int>	cb_onDetail { get; set; }

    public override bool isInited
	{
		get{ return m_isInited; }
	}
	
	public override void Init()
	{
		m_isInited = true;
	}
	
	public override	void	ChangeContent( GameData.StageData _data )
	{
		if( _data == null )
		{
			return;	
		}
	 
		// どちらでも変換できるようにキャッシュしておく	
		SetIdFromFirstStageData( _data );

        // All three display updates key on the stage ID alone.
        ChangeStageAreaIdText( m_stageId );
        ChangeStageName(m_stageId);
		ChangeClearImage( m_stageId );
	}

	private	void	SetIdFromFirstStageData( GameData.StageData _data )
	{
		if( _data	== null )
		{
			m_worldId		= -1;
			m_areaId		= -1;
			m_chapterId		= -1;
			
			return;
		}
		
		m_worldId	= _data.worldId;
		m_areaId	= _data.areaId;
		m_chapterId	= _data.chapterId;
        m_stageId = _data.stageId;
	}
	
	private	void	ChangeStageName( int _stageId )
	{
		if( ! m_stageTitle )
		{
			return;
		}

        var ss = StaticTextLoader.GetStageText(_stageId);

        // A null name is shown as empty text.
        m_stageTitle.text = ss.name == null ? string.Empty : ss.name;
	}

    private void ChangeStageAreaIdText(int _stageId)
    {
        if (!m_stageIdText)
        {
            return;
        }
        
        var ss = StaticTextLoader.GetStageText(_stageId);

        m_stageIdText.text = ss.id_name == null ? string.Empty : ss.id_name;
    }

	private	void	ChangeClearImage( int _stageId )
	{
		if( m_clearStageObjects == null )
		{
			return;
		}

		var state = DB.GetUserStageState( _stageId );

        // Only the object whose index equals the numeric state is active; e.g. state 2 activates
        // element 2 and deactivates the rest, and a state outside the array leaves all inactive.
        for (int i = m_clearStageObjects.Length, j = 0; j < i; j++)
		{
			if (m_clearStageObjects[j] == null)
			{
				continue;
			}

			GameObjectUtil.SetActiveWhenNeeded(m_clearStageObjects[j], (j == (int)state));
		}
	}

	// Unityのイベントに使用されています
	public	void	OnPressSelect()
	{
        // The confirm sound plays before the callback runs.
        SoundManager.PlaySe(SoundManager.SE_IDS.SE_GENERAL_OK);

        NullCheckUtil.Execute_Action( cb_onSelect , m_worldId , m_areaId , m_chapterId , m_stageId );
	}

	// Unityのイベントに使用されています
	public	void	OnPressDetail()
	{
		NullCheckUtil.Execute_Action(  cb_onDetail , m_worldId , m_areaId , m_chapterId , m_stageId );
	}
}
