/*
 * Data carriers for the outcome of an HTTP exchange. The typed variant holds the content together
 * with the request, response, cookies and any exception or transport status, and ApiResult is a
 * simpler shape of result, message and error flag.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Net;

namespace MelreVio.App.Core.Exchange
{
    public class ApiResult<T>
    {
        public T Result { get; set; }
        public string Message { get; set; }
        public bool ContainErrors { get; set; }
    }

    public class ExchangeResult
    {
        public WebExceptionStatus? WebExceptionStatus { get; set; }
        public HttpRequestMessage Request { get; set; }
        public HttpResponseMessage Response { get; set; }
        public List<Cookie> Cookies { get; set; }
        public Exception Exception { get; set; }
    }

    public class ExchangeResult<T> : ExchangeResult
    {
        public T Content { get; set; }

        /// <summary>
        /// Null cookies become a new empty list, so Cookies is non-null right after construction;
        /// the exception and transport status stay null unless they are passed in.
        /// </summary>
        public ExchangeResult(T result, HttpRequestMessage request, HttpResponseMessage response, List<Cookie> cookies = null, Exception exception = null, WebExceptionStatus? webExceptionStatus = null)
        {
            Content = result;
            Request = request;
            Response = response;
            WebExceptionStatus = webExceptionStatus;

            if (cookies == null)
            {
                Cookies = new List<Cookie>();
            }
            else
            {
                Cookies = cookies;
            }

            this.Exception = exception;
        }

        
    }

    public class CachedExchangeResult<T> : ExchangeResult<T>
    {
        /// <summary>
        /// Has no request and a synthetic 200 OK response, so a check of
        /// Response.IsSuccessStatusCode treats cached content as a success.
        /// </summary>
        public CachedExchangeResult(T result)
            : base(result, null,new HttpResponseMessage(HttpStatusCode.OK))
        {

        }
	}
	
}
