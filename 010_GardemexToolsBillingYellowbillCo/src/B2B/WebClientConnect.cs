namespace Gardemex.Tools.Billing.Yellowbill.Connector.B2B
{
    /// <summary>Wrapper class for HTTP interactions with the Yellowbill endpoints </summary>
    public class WebClientConnect
    {
    }
}
