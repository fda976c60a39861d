using Xunit;
namespace Jaldeza.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void TokenCheckRejectsText() => Assert.Equal(PmAuth.Authenticator.TokenResult.INVALID, PmAuth.Authenticator.CheckToken("not a token"));
    }
}
