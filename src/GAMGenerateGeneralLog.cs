/*
 * Sends the program name followed directly by the message, with no separator added, to the
 * context's status message.
 */
using GeneXus.Application;
using GeneXus.Procedure;
namespace GeneXus.Programs.genexussecuritycommon {
   public class gamgenerategenerallog : GXProcedure
   {
      public gamgenerategenerallog( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      public void execute( string aP0_PgmName, string aP1_Message )
      {
         context.StatusMessage( aP0_PgmName + aP1_Message );
      }
   }
}
