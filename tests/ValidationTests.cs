/*
 * Checks the three static settings validators with inputs at and around their limits.
 */
using Renrerio.AppLib.SLReporter.Helpers;
using Xunit;

namespace DPNCheck.Tests
{
    /// <summary>
    /// The settings rules PopupSettings applies on save (EHR address and port, cloud customer id).
    /// </summary>
    public class ValidationTests
    {
        /// <summary>
        /// 1024 and 65536 lie just outside the range, and non-numeric or empty text is refused.
        /// </summary>
        [Theory]
        [InlineData("1025", true)]
        [InlineData("1024", false)]
        [InlineData("65536", false)]
        [InlineData("port", false)]
        [InlineData("", false)]
        public void PortNumberMustBeFrom1025To65535(string port, bool valid)
        {
            Assert.Equal(valid, PortNumberValidationHelper.IsPortNumberValid(port));
        }

        /// <summary>
        /// Values above 255, fewer than four parts, a non-numeric part or null are all refused.
        /// </summary>
        [Theory]
        [InlineData("192.168.0.10", true)]
        [InlineData("256.1.1.1", false)]
        [InlineData("10.0.0", false)]
        [InlineData("10.0.0.x", false)]
        [InlineData(null, false)]
        public void IpAddressMustBeFourNumbersUpTo255(string ip, bool valid)
        {
            Assert.Equal(valid, IpAddressValidationHelper.IsIpAddressValid(ip));
        }

        /// <summary>
        /// Whitespace alone, or an id with a space in it, is refused.
        /// </summary>
        [Theory]
        [InlineData("ACME-0042", true)]
        [InlineData("  ", false)]
        [InlineData("acme 42", false)]
        public void CustomerIdMustBeLettersDigitsAndHyphens(string id, bool valid)
        {
            Assert.Equal(valid, CustomerIdValidationHelper.IsCustomerIdValid(id));
        }
    }
}
