/* Stand-in for the web server that hosts the endpoint: HttpListener on 127.0.0.1, one
   request at a time. */
using System;
using System.Net;
using System.Threading;
using GeneXus.Application;
using GeneXus.Security.API;
using GeneXus.Utils;
namespace GeneXus.Http {
   public static class GxWebServer
   {
      public static void Main( string[] args )
      {
         int port = args.Length > 0 ? Int32.Parse( args[0] ) : 8080;
         Start( port );
         Console.WriteLine( "Listening on http://127.0.0.1:" + port + "/agamoauth20getaccesstoken_v20" );
         Thread.Sleep( Timeout.Infinite );
      }

      public static void Start( int port )
      {
         HttpListener listener = new HttpListener( );
         listener.Prefixes.Add( "http://127.0.0.1:" + port + "/" );
         listener.Start( );
         new Thread( ( ) => { while ( true ) Serve( listener.GetContext( ) ); } ) { IsBackground = true }.Start( );
      }

      static void Serve( HttpListenerContext exchange )
      {
         GxContext.CurrentExchange = exchange;
         try
         {
            if ( exchange.Request.Url.AbsolutePath == "/agamoauth20getaccesstoken_v20" )
            {
               new agamoauth20getaccesstoken_v20( ).webExecute( );
            }
            else
            {
               exchange.Response.StatusCode = 404;
            }
            exchange.Response.Close( );
         }
         catch ( Exception e )
         {
            GXUtil.SaveToEventLog( "GxWebServer", e );
            exchange.Response.Abort( );
         }
      }
   }
}
