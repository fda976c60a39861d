/*
 * Wraps calls to a remote authentication service for registration and login, plus a local expiry
 * check for tokens. Each request method posts form parameters through the shared client and
 * unwraps the body from a quoted JSON string. It then deserializes that body into PmResponse and
 * pairs it with an AuthResult in a Response. CheckToken makes no network call.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using Newtonsoft.Json;
using RestSharp;
using PmAuth.Data;

namespace PmAuth
{
    public static class Authenticator
    {
        /// <summary>
        /// Shared by every request method. The base address comes from JALDEZA_AUTH_URL when that
        /// variable is set, otherwise from the built-in default, and is fixed once the class
        /// initializes.
        /// </summary>
        public static RestClient CLIENT = new RestClient(System.Environment.GetEnvironmentVariable("JALDEZA_AUTH_URL") ?? "http://auth-service.example:5012");
        /// <summary>
        /// NOCONNECTION comes from any exception thrown inside a request method, so a malformed or
        /// too-short body also ends up there, not only network failures.
        /// </summary>
        public enum AuthResult
        {
            OK,
            FAILED,
            NOCONNECTION
        }
        
        public enum TokenResult
        {
            ACTUAL,
            EXPIRED,
            INVALID
        }
        
        static public Response RegisterUser(string email, string password, string name, string family)
        {
            try
            {
                var request = new RestRequest("/auth/register");
                request.AddParameter("email", email);
                request.AddParameter("password", password);
                request.AddParameter("name", name);
                request.AddParameter("family", family);

                var result = CLIENT.Post(request);

                var content = result.Content;
                // The body arrives as a JSON string literal that holds JSON. The outer quote
                // characters are dropped and escaped quotes become single quotes, which Json.NET
                // accepts: "{\"Token\":\"t\"}" with its outer quotes becomes {'Token':'t'}.
                content = content.Substring(1, content.Length - 2).Replace("\\\"", "'");

                PmResponse response = JsonConvert.DeserializeObject<PmResponse>(content);
                
                
                // Only status 200 counts as success; any other status still returns the
                // deserialized server reply, under FAILED.
                return result.StatusCode == HttpStatusCode.OK
                    ? new Response(AuthResult.OK, response)
                    : new Response(AuthResult.FAILED, response);
            }
            catch (System.Exception e)
            {
                return new Response(AuthResult.NOCONNECTION, new PmResponse(e));
            }
        }

        static public Response LogInUser(string email, string password)
        {
            try
            {
                var request = new RestRequest("/auth/login");
                request.AddParameter("email", email);
                request.AddParameter("password", password);

                var result = CLIENT.Post(request);

                var content = result.Content;
                content = content.Substring(1, content.Length - 2).Replace("\\\"", "'");

                PmResponse response = JsonConvert.DeserializeObject<PmResponse>(content);
                
                return result.StatusCode == HttpStatusCode.OK
                    ? new Response(AuthResult.OK, response)
                    : new Response(AuthResult.FAILED, response);
            }
            catch (System.Exception e)
            {
                return new Response(AuthResult.NOCONNECTION, new PmResponse(e));
            }
        }

        /// <summary>
        /// Posts to the same login endpoint with a single token parameter instead of email and
        /// password; the body handling matches the other overload.
        /// </summary>
        static public Response LogInUser(string token)
        {
            try
            {
                var request = new RestRequest("/auth/login");
                request.AddParameter("token", token);

                var result = CLIENT.Post(request);

                var content = result.Content;
                content = content.Substring(1, content.Length - 2).Replace("\\\"", "'");

                PmResponse response = JsonConvert.DeserializeObject<PmResponse>(content);
                
                return result.StatusCode == HttpStatusCode.OK
                    ? new Response(AuthResult.OK, response)
                    : new Response(AuthResult.FAILED, response);
            }
            catch (System.Exception e)
            {
                return new Response(AuthResult.NOCONNECTION, new PmResponse(e));
            }
        }

        /// <summary>
        /// Reads the token locally with ReadJwtToken, which does not verify a signature, and
        /// compares its expiry with the current UTC time. A token without an exp claim has ValidTo
        /// of DateTime.MinValue and reports EXPIRED, while unparsable input reports INVALID.
        /// </summary>
        static public TokenResult CheckToken(string token)
        {
            try
            {
                var jwtHandler = new JwtSecurityTokenHandler();
                var jwtToken = jwtHandler.ReadJwtToken(token);

                return jwtToken.ValidTo.Ticks < System.DateTime.UtcNow.Ticks
                    ? TokenResult.EXPIRED
                    : TokenResult.ACTUAL;
            }
            catch (System.Exception)
            {
                return TokenResult.INVALID;
            }
        }
    }
}
