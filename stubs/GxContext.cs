/* Stand-in for the web runtime's context: the members that the endpoint and the procedures
   call, over the HTTP exchange that stubs/GxWebServer.cs is handling on this thread. */
using System;
using System.Net;
namespace GeneXus.Application {
   public interface IGxContext
   {
      HttpListenerContext HttpContext { get; }
      string wjLoc { get; set; }
      short nUserReturn { get; set; }
      int Gx_err { get; set; }
      void SetDefaultTheme( string theme, bool isDefault );
      string GetCookie( string name );
      short SetCookie( string name, string value, string path, DateTime expires, string domain, int secure );
      short GetHttpSecure( );
      void SetSubmitInitialConfig( IGxContext context );
      bool WillRedirect( );
      void Redirect( string url );
      void StatusMessage( string message );
      string GetMessage( string id, string language );
      bool isAjaxRequest( );
      void CloseConnections( );
   }

   public class GxContext : IGxContext
   {
      [ThreadStatic] public static HttpListenerContext CurrentExchange;

      public GxContext( )
      {
         HttpContext = CurrentExchange;
      }

      public HttpListenerContext HttpContext { get; private set; }
      public string wjLoc { get; set; } = "";
      public short nUserReturn { get; set; }
      public int Gx_err { get; set; }

      /* Themes style pages; this server answers JSON only. */
      public void SetDefaultTheme( string theme, bool isDefault ) { }

      public string GetCookie( string name ) => ( HttpContext.Request.Cookies[name] ?? HttpContext.Response.Cookies[name] )?.Value ?? "";

      public short SetCookie( string name, string value, string path, DateTime expires, string domain, int secure )
      {
         Cookie cookie = new Cookie( name, value, path, domain ) { Secure = secure == 1 };
         if ( expires > DateTime.MinValue )
         {
            cookie.Expires = expires;
         }
         HttpContext.Response.SetCookie( cookie );
         return 0;
      }

      public short GetHttpSecure( ) => (short)( HttpContext.Request.IsSecureConnection ? 1 : 0 );

      public void SetSubmitInitialConfig( IGxContext context )
      {
         HttpContext = context.HttpContext;
      }

      public bool WillRedirect( ) => ! String.IsNullOrEmpty( wjLoc );

      public void Redirect( string url ) => HttpContext.Response.Redirect( url );

      public void StatusMessage( string message ) => Console.WriteLine( message );

      public string GetMessage( string id, string language ) => id;

      /* No page of this server makes Ajax calls. */
      public bool isAjaxRequest( ) => false;

      /* The data store is a file that is written whole on each save: no connection stays open. */
      public void CloseConnections( ) { }
   }
}
