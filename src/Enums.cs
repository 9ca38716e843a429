namespace BLECustomerFWUNew
{
    /// <summary>
    /// The pages of the wizard. Each page sets Common.NextPage before it closes, and the start
    /// shows that page next.
    /// </summary>
    public enum PageIndex
    {
        WelcomePage,
        DongleUpdate,
        ConectAtherisMS,
        AddDfuMS,
        ConectDFUMS,
        RemoveDFUMS,
        MouseUpdate,
        FormSummary,
        Close
    }

    /// <summary>
    /// The request last written to the device's own service; its answer is read by it.
    /// </summary>
    public enum FWCMD
    {
        GET_FWVER,
        GET_MIDCODE,
        ENTER_BL
    }

    public enum FWCMDStep
    {
        NULL
    }

    public enum FWCMDStatus
    {
        NULL
    }

    /// <summary>
    /// The object type being transferred over the DFU service: the init packet or the firmware
    /// data.
    /// </summary>
    public enum eState
    {
        STATE_SEL_INITPKT,
        STATE_SEL_FWDATA
    }
}
