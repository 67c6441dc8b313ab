// Stand-in for the licence and activation server, which can't be reached here. It refuses every
// request: no serial number, licence file or company file is ever activated, confirmed or moved
// to another serial number through it.
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Configuration;

namespace VALNEVIK.Huxley.Services.Licensing
{
    public static class LicenceServer
    {
        public static void Activate(string serialNumber, string fingerPrint)
        {
            throw new HuxleyActivationException(ExceptionCodes.LicenceActivationRefused);
        }

        public static void ActivateWithLoken(string serialNumber, string fingerPrint, string loken)
        {
            throw new HuxleyActivationException(ExceptionCodes.LicenceActivationRefused);
        }

        public static void Confirm(string serialNumber, string fingerPrint, ProductCode productCode)
        {
            throw new HuxleyActivationException(ExceptionCodes.LicenceActivationRefused);
        }

        public static void ChangeSerialNumber(string oldSerialNumber, string newSerialNumber, string fingerPrint)
        {
            throw new HuxleyActivationException(ExceptionCodes.LicenceActivationRefused);
        }
    }
}
