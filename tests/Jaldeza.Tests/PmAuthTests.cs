using System;
using System.Net;
using System.Net.Sockets;
using PmAuth;
using RestSharp;
using Xunit;

namespace Jaldeza.Tests
{
    // Authenticator.CLIENT is one static client: tests that point it somewhere share this collection.
    [Collection("Auth")]
    public class PmAuthTests
    {
        static string FreeUrl()
        {
            // Binding to port 0 lets the system pick a free port; the listener is stopped at once,
            // so the port is left unused for the caller.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return $"http://127.0.0.1:{port}";
        }

        /// <summary>
        /// Any job other than register or login sends a token to LogInUser.
        /// </summary>
        static Response Call(string job) => job switch
        {
            "register" => Authenticator.RegisterUser("user@example.org", "secret", "Иван", "Петров"),
            "login" => Authenticator.LogInUser("user@example.org", "secret"),
            _ => Authenticator.LogInUser("eyJhbGciOiJub25lIn0.eyJleHAiOjEwMDAwMDAwMDB9."),
        };

        [Theory]
        [InlineData("register", "Регистрация новых пользователей закрыта")]
        [InlineData("login", "Неверный email или пароль")]
        [InlineData("token", "Токен не принят")]
        public void StandInRefusesWithItsMessage(string job, string message)
        {
            var url = FreeUrl();
            using (AuthServer.Server.Start(new Uri(url).Port))
            {
                Authenticator.CLIENT = new RestClient(url);
                var response = Call(job);
                Assert.Equal(Authenticator.AuthResult.FAILED, response.Result);
                Assert.Equal(message, response.Message);
                Assert.Null(response.Token);
            }
        }

        [Theory]
        [InlineData("register")]
        [InlineData("login")]
        [InlineData("token")]
        public void NoServerGivesNoConnection(string job)
        {
            // Nothing is started on this port, so every call fails to connect.
            Authenticator.CLIENT = new RestClient(FreeUrl());
            var response = Call(job);
            Assert.Equal(Authenticator.AuthResult.NOCONNECTION, response.Result);
            Assert.Equal("Внутренняя ошибка", response.Message);
        }

        [Theory]
        [InlineData("eyJhbGciOiJub25lIn0.eyJleHAiOjEwMDAwMDAwMDB9.", Authenticator.TokenResult.EXPIRED)] // exp 2001-09-09, unsigned
        [InlineData("not a token", Authenticator.TokenResult.INVALID)]
        public void CheckTokenRefuses(string token, Authenticator.TokenResult expected) =>
            Assert.Equal(expected, Authenticator.CheckToken(token));
    }
}
