using Bralerio.Shared.DataAccess;
using Bralerio.AppServices.IBridge.VMGold.MF;
using Bralerio.AppServices.Bridge.VMGold.MF;

namespace Bralerio.AppServices.BridgeFactory.VMGold.MF
{
    /// <summary>
    /// Creates the bridges to the common library for the insurance reports.
    /// </summary>
    public class CommonLibBridgeFactoryMI
    {
        private DataLib dataLibrary = null;

        /// <summary>
        /// Creates the factory on the caller's data library.
        /// </summary>
        public CommonLibBridgeFactoryMI(DataLib dataLib)
        {
            dataLibrary = dataLib;
        }

        /// <summary>
        /// The calculator bridge.
        /// </summary>
        public ICalculatorBridgeMI GetCalculatorBridge()
        {
            return new CalculatorBridgeMI();
        }
    }
}
