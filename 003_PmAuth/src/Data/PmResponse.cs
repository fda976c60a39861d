/*
 * Holds the fields the auth service returns, bound by explicit JSON names. Response copies only
 * Token, Message and Description from it.
 */
using System;
using Newtonsoft.Json;

namespace PmAuth.Data
{
    public class PmResponse
    {
        /// <summary>
        /// Builds the fallback reply used when a request throws: a fixed message, a placeholder
        /// description and no token.
        /// </summary>
        public PmResponse(Exception e)
        {
            this.Message = "Внутренняя ошибка";
            this.Description = "...";
            this.Token = null;
        }

        public PmResponse()
        {
            
        }


        [JsonProperty(PropertyName = "Message")]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "Description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "Token")]
        public string Token { get; set; }

        [JsonProperty(PropertyName = "Family")]
        public string Family { get; set; }

        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
    }
}
