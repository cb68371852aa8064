namespace Gardemex.Tools.Billing.DebitDirect.Engine.Model
{
    /// <summary>
    /// Who bears the charges (ChrgBr).
    /// </summary>
    internal enum ChargesType
    {
        SLEV,
        CRED,
        DEBT,
        SHAR
    }
}
