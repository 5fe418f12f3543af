/* Stand-in for the web runtime's HTTP request and response, over the exchange that
   stubs/GxWebServer.cs is handling. */
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using GeneXus.Application;
namespace GeneXus.Http.Server {
   public class GxHttpRequest
   {
      readonly HttpListenerRequest request;
      NameValueCollection form;

      public GxHttpRequest( IGxContext context )
      {
         request = context.HttpContext.Request;
      }

      public string Method => request.HttpMethod;

      public string GetHeader( string name ) => request.Headers[name] ?? "";

      /* The urlencoded body first, then the query string. */
      public string GetValue( string name )
      {
         form ??= HttpUtility.ParseQueryString( new StreamReader( request.InputStream, request.ContentEncoding ).ReadToEnd( ) );
         return form[name] ?? request.QueryString[name] ?? "";
      }
   }

   public class GxHttpResponse
   {
      public GxHttpResponse( IGxContext context )
      {
         Response = context.HttpContext.Response;
      }

      public HttpListenerResponse Response { get; }

      public void AppendHeader( string name, string value ) => Response.AppendHeader( name, value );

      public void AddString( string text )
      {
         byte[] bytes = Encoding.UTF8.GetBytes( text );
         Response.OutputStream.Write( bytes, 0, bytes.Length );
      }
   }
}
