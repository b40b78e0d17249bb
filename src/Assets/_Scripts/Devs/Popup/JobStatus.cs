/*
 * Fills a job status panel from a job id, an overlap level and a player level. UpdateView is the
 * only public entry: it first caches the job unit data, the level parameter record and the
 * rarity/overlap correction record, then writes name, description, type, level and stat text into
 * whichever serialized fields are assigned. The job and rarity sprites load asynchronously through
 * StaticResourcePool. Each image stays transparent until its callback delivers a sprite, and
 * OnDestroy drops both sprite references.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class JobStatus : MonoBehaviour
{
    [SerializeField]
    Image m_jobImage = null;
    [SerializeField]
    TextMeshProUGUI m_jobName = null;
    [SerializeField]
    TextMeshProUGUI m_jobLevel = null;
    [SerializeField]
    Image m_rarity = null;
    [SerializeField]
    TextMeshProUGUI m_type = null;
    [SerializeField]
    TextMeshProUGUI m_typeLabel = null;
    [SerializeField]
    TextMeshProUGUI m_jobNameLabel = null;
    [SerializeField]
    TextMeshProUGUI m_npLabel = null;
    [SerializeField]
    TextMeshProUGUI m_atkLabel = null;
    [SerializeField]
    TextMeshProUGUI m_defLabel = null;
    [SerializeField]
    TextMeshProUGUI m_np = null;
    [SerializeField]
    TextMeshProUGUI m_atk = null;
    [SerializeField]
    TextMeshProUGUI m_def = null;
    [SerializeField]
    TextMeshProUGUI m_description = null;

    /// <summary>
    /// Null until the first UpdateView. While it is null, the jobId, jobRarity and jobType
    /// properties fall back to 0 or None, so the lookups still receive a value.
    /// </summary>
    GameData.JobUnitData m_jobUnitData = null;
    s_job_param.Record m_jobParamRecord = new s_job_param.Record();
    s_job_correction.Record m_jobCorrection = new s_job_correction.Record();
    /// <summary>
    /// Stat text shows the total followed by the correction bonus. For example, base atk 120 with
    /// correction atk 15 gives "135 (+15)", and a correction level of 3 gives "(+3)" through the
    /// overlap template.
    /// </summary>
    string VALUE_TEMPLATE = "{0} (+{1})";
    string OVERLAP_LEVEL_TEMPLATE = "(+{0})";

    int jobId
    {
        get
        {
            if ( m_jobUnitData == null ) return 0;
            return m_jobUnitData.jobUnitId;
        }
    }
    int jobRarity
    {
        get
        {
            if ( m_jobUnitData == null ) return 0;
            return m_jobUnitData.rarity;
        }
    }
    GameClass.eJobType jobType
    {
        get
        {
            if ( m_jobUnitData == null ) return GameClass.eJobType.None;
            return m_jobUnitData.jobType;
        }
    }
    public void UpdateView( int _jobId, int _jobOverlapLevel, int _playerLevel )
    {
        UpdateJobData( _jobId, _jobOverlapLevel, _playerLevel );
        UpdateJobStatusView();
    }
    void UpdateJobData( int _jobId, int _jobOverlapLevel, int _playerLevel )
    {
        // Must be assigned first, because the correction lookup two lines down reads jobRarity
        // from this data.
        m_jobUnitData = DB.GetJobUnitData( _jobId );
        m_jobParamRecord = StaticTextLoader.GetJobLevelParam( _jobId, _playerLevel );
        m_jobCorrection = StaticTextLoader.GetJobCorrection( jobRarity, _jobOverlapLevel );
    }
    void UpdateJobStatusView()
    {
        s_job_text.Record s_job_text_record = StaticTextLoader.GetJobText( jobId );
        if ( m_jobName )
        {
            m_jobName.text = s_job_text_record.name;
        }
        if ( m_description )
        {
            m_description.text = s_job_text_record.description;
        }
        if ( m_type )
        {
            m_type.text = StaticTextLoader.GetJobTypeText( jobType );
        }
        if ( m_jobLevel )
        {
            m_jobLevel.text = string.Format( OVERLAP_LEVEL_TEMPLATE, m_jobCorrection.level );
        }
        if ( m_np )
        {
            // The NP field is filled from the hp values of both records.
            m_np.text = string.Format( VALUE_TEMPLATE, m_jobParamRecord.hp + m_jobCorrection.hp, m_jobCorrection.hp );
        }
        if ( m_atk )
        {
            m_atk.text = string.Format( VALUE_TEMPLATE, m_jobParamRecord.atk + m_jobCorrection.atk, m_jobCorrection.atk );
        }
        if ( m_def )
        {
            m_def.text = string.Format( VALUE_TEMPLATE, m_jobParamRecord.def + m_jobCorrection.def, m_jobCorrection.def );
        }
        if ( m_rarity )
        {
            m_rarity.color = Color.clear;
        }
        ChangeJobRarityImageWithLoad();
        ChangeJobImageWithLoad();
    }
    void ChangeJobImageWithLoad()
    {
        if ( !m_jobImage )
        {
            return;
        }
        // Clearing the color and sprite hides the previous job's image until the asynchronous load
        // calls back.
        m_jobImage.color = Color.clear;
        m_jobImage.sprite = null;
        StaticResourcePool.GetAsync_JobSprite( jobId, ChangeJobImage );
    }
    /// <summary>
    /// Callback for the asynchronous job sprite load, which may arrive after this component is
    /// gone. Unity's destroyed-object checks on this, the gameObject and the image stop it before
    /// it touches them. A null asset keeps the image transparent; any other sprite is shown in
    /// white.
    /// </summary>
    void ChangeJobImage( Sprite _asset )
    {
        // PopupからシーンChange時にAsset取得でNullを返す為、対策
        if( !this )
        {
            return;
        }
        if( !gameObject )
        {
            return;
        }
        if ( !m_jobImage )
        {
            return;
        }
        m_jobImage.sprite = _asset;
        if ( _asset == null )
        {
            m_jobImage.color = Color.clear;
            return;
        }
        m_jobImage.color = Color.white;
    }
    void ChangeJobRarityImageWithLoad()
    {
        if ( !m_rarity )
        {
            return;
        }
        m_rarity.color = Color.clear;
        m_rarity.sprite = null;
        // The rarity sprite is requested by a name derived from the rarity value, so with no job
        // data it asks using rarity 0.
        StaticResourcePool.GetAsync_FontSprite( GameDataWarehouse.GetRarityFontSpriteName( jobRarity ), ChangeJobRarityImage );
    }
    /// <summary>
    /// Same null/non-null color switch as ChangeJobImage, applied to the rarity image.
    /// </summary>
    void ChangeJobRarityImage( Sprite _asset )
    {
        if ( !m_rarity )
        {
            return;
        }
        m_rarity.sprite = _asset;
        if ( _asset == null )
        {
            m_rarity.color = Color.clear;
            return;
        }
        m_rarity.color = Color.white;
    }
    void OnDestroy()
    {
        // Popupからシーンに戻ったときにStaticResourcePool内のディクショナリの素材が参照取れなくなって、HorningFxなどが破棄される為、明示的に参照切る
        if ( m_jobImage )
        {
            m_jobImage.sprite = null;
        }
        if ( m_rarity )
        {
            m_rarity.sprite = null;
        }
    }
}
