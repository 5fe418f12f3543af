/*
 * Replaces each word equal to fullcontrol, in any case, with the application's full scope string,
 * then rejoins the words with single spaces. Repeats are kept, so "read FullControl" with scopes
 * "read write" gives "read read write".
 */
using System;
using System.Linq;
using GeneXus.Application;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class gamexpandscopefullcontrol : GXProcedure
   {
      public gamexpandscopefullcontrol( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      /* FullControl, in any case, stands for all the application's scopes. */
      public void execute( SdtCacheRepository aP0_Repository, SdtApplicationSDT aP1_Application, string aP2_Version, string aP3_Scope, out string aP4_Scope )
      {
         aP4_Scope = String.Join( " ", aP3_Scope.Split( ' ', StringSplitOptions.RemoveEmptyEntries ).Select( AV5Word => ( StringUtil.StrCmp( StringUtil.Lower( AV5Word ), "fullcontrol" ) == 0 ) ? aP1_Application.gxTpr_Scopes : AV5Word ) );
      }
   }
}
