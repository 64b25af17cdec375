using System.Collections.Generic;

namespace ExitGames.Client.Photon.LoadBalancing
{
    /// <summary>Result from a "WebRPC" called through Photon.</summary>
    public class WebRpcResponse
    {
        /// <summary>Reads the WebRPC result values from an operation response.</summary>
        public WebRpcResponse(OperationResponse response)
        {
            object valueOut;

            // TryGetValue leaves valueOut null when the key is absent, and "as" gives null for a
            // non-string, so Name may be null.
            response.Parameters.TryGetValue(ParameterCode.UriPath, out valueOut);
            this.Name = valueOut as string;

            // optional value
            response.Parameters.TryGetValue(ParameterCode.WebRpcReturnCode, out valueOut);
            // The return code must arrive boxed as a byte, since unboxing any other type throws
            // InvalidCastException. -1 marks a missing code and cannot clash with a byte value (0
            // to 255).
            this.ReturnCode = valueOut != null ? (byte)valueOut : -1;

            // optional value
            response.Parameters.TryGetValue(ParameterCode.WebRpcParameters, out valueOut);
            this.Parameters = valueOut as Dictionary<string, object>;

            // optional value
            response.Parameters.TryGetValue(ParameterCode.WebRpcReturnMessage, out valueOut);
            this.DebugMessage = valueOut as string;
        }

        /// <summary>Name of the requested WebRPC.</summary>
        public string Name { get; private set; }

        /// <summary>Error result for the WebRPC, as defined by the server-side logic.</summary>
        /// <remarks>
        /// A result of 0 (zero) is a success.
        /// 
        /// If no return code was provided, this value is -1.
        /// </remarks>
        public int ReturnCode { get; private set; }

        /// <summary>Message optionally provided by the web-service.</summary>
        public string DebugMessage { get; private set; }

        /// <summary>This web-service's returned parameters (a Dictionary of string keys and values).</summary>
        public Dictionary<string, object> Parameters { get; private set; }

        /// <summary>Turns a WebRPC-response's values into a readable string.</summary>
        public string ToStringFull()
        {
            // Argument order differs from placeholder order: name, then code, then parameters,
            // then message. Example: name "Buy", code 0 gives "Buy=0: <parameters> "<message>"".
            return string.Format("{0}={2}: {1} \"{3}\"", this.Name, SupportClass.DictionaryToString(this.Parameters), this.ReturnCode, this.DebugMessage);
        }
    }
}
