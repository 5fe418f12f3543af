/*
 * Checks that a scope string follows the OAuth scope syntax, returning true or false without
 * adding errors.
 */
using GeneXus.Application;
using GeneXus.Procedure;
namespace GeneXus.Programs.genexussecuritycommon {
   public class gamstsvalidscopes : GXProcedure
   {
      public gamstsvalidscopes( IGxContext context )
      {
         this.context = context;
         IsMain = false;
      }

      /* scope = scope-token *( SP scope-token ), scope-token = 1*( %x21 / %x23-5B / %x5D-7E ) (RFC 6749, 3.3) */
      public bool executeUdp( string aP0_Scope )
      {
         // Splitting on single spaces keeps empty entries, so "", a leading or trailing space, or
         // "read  write" all fail.
         foreach ( string AV5Token in aP0_Scope.Split( ' ' ) )
         {
            if ( AV5Token.Length == 0 )
            {
               return false;
            }
            foreach ( char AV6Char in AV5Token )
            {
               if ( ( AV6Char < 0x21 ) || ( AV6Char > 0x7E ) || ( AV6Char == '"' ) || ( AV6Char == '\\' ) )
               {
                  return false;
               }
            }
         }
         return true;
      }
   }
}
