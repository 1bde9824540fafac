namespace DRAVANOR.MobileSens.SerialIf.V1_0_0
{
    /// <summary>
    /// The static config of the accelerometer sensor that can not be 
    /// changed by the user.
    /// </summary>
    public abstract record AccStaticConfig
    {


    }
}
