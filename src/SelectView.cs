/*
 * A yes/no selector: Ready enables it, and the first Yes or No press disables it and passes true
 * or false to onPress. While the object is enabled it holds a back button registration, and the
 * back button counts as No.
 */
using System;
using UnityEngine;

public class SelectView : BackButtonBaseComponent
{
    /// <summary>
    /// trueはYes,falseはNo
    /// </summary>
    public System.Action<bool> onPress = null;
    private bool m_is_enable;
    private bool m_result;

    public bool isEnable
    {
        get
        {
            return false;
        }
    }

    public bool Result
    {
        get
        {
            return this.m_result;
        }
    }

    public void Ready()
    {
        this.m_result = false;
        this.m_is_enable = true;
    }

    public void Stop()
    {
        this.m_is_enable = false;
    }

    public void OnPressYes()
    {
        if( !this.m_is_enable )
            return;
        // Disabling before the callback lets only one answer through for each Ready.
        this.m_is_enable = false;
	        // Only Yes plays the OK sound; No plays no sound.
	        SoundManager.PlaySe( SoundManager.SE_IDS.SE_GENERAL_OK );
        NullCheckUtil.Execute_Action( this.onPress, true );
    }

    public void OnPressNo()
    {
        if( !this.m_is_enable )
            return;
        this.m_is_enable = false;
        NullCheckUtil.Execute_Action( this.onPress, false );
    }

    private void OnEnable()
    {
        this.AddBackButton( false );
    }

    private void OnDisable()
    {
        this.RemoveBackButton();
    }

    protected override bool OnPushBackButton()
    {
        this.OnPressNo();
        return false;
    }
}
