/* Stand-in for the web runtime's procedure base classes. */
using System;
using System.Threading;
using GeneXus.Application;
using GeneXus.Encryption;
namespace GeneXus.Procedure {
   public abstract class GXProcedure
   {
      public IGxContext context;
      public bool IsMain;

      public virtual void initialize( ) { }

      public virtual void cleanup( ) { }

      protected void Submit( WaitCallback call, object state ) => ThreadPool.QueueUserWorkItem( call, state );

      /* A procedure ends its request, never the server's process. */
      protected void ExitApp( ) { }

      protected string Encrypt64( string text, string key ) => Crypto.Encrypt64( text, key );

      protected string Decrypt64( string text, string key ) => Crypto.Decrypt64( text, key );
   }

   public abstract class GXWebProcedure : GXProcedure
   {
      int nextPar;

      public abstract void webExecute( );

      /* The positional parameters of the query string, separated by commas. */
      protected string GetNextPar( )
      {
         string[] pars = context.HttpContext.Request.Url.Query.TrimStart( '?' ).Split( ',' );
         return nextPar < pars.Length ? Uri.UnescapeDataString( pars[nextPar++] ) : "";
      }

      /* This server answers JSON, never script. */
      protected bool isJsOutputEnabled( ) => false;
   }
}
