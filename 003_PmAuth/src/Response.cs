/*
 * Combines an AuthResult and the server reply into one read-only object by copying Token, Message
 * and Description; a null reply makes the constructor throw.
 */
using PmAuth.Data;

namespace PmAuth
{
    public class Response
    {
        public Authenticator.AuthResult Result { get; }
        public string Token { get; }
        public string Message { get; }
        public string Description { get; }


        public Response(Authenticator.AuthResult status, PmResponse rsp)
        {
            Result = status;
            Token = rsp.Token;
            Message = rsp.Message;
            Description = rsp.Description;
        }
    }
}
