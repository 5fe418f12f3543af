/*
 * Maps numeric error codes to message templates, and turns a code plus one parameter into an
 * ErrorSDT appended to a procedure's error list. getDescription returns "" for a code that is not
 * in the table.
 */
using System.Collections.Generic;
using GeneXus.Application;
using GeneXus.Utils;
namespace GeneXus.Programs.genexussecuritycommon {
   public class gxdomaingamerrormessages
   {
      /// <summary>
      /// addError replaces %1 in a template with its parameter through StringUtil.Format, so code
      /// 19 with "admin" gives "Scope admin is not allowed for the application." Templates without
      /// %1, such as code 11, are passed an empty parameter.
      /// </summary>
      static readonly Dictionary<short, string> domain = new Dictionary<short, string> {
         [1] = "Repository %1 not found.",
         [2] = "OAuth protocol %1 is not enabled in the repository.",
         [11] = "User name or password is invalid.",
         [15] = "Invalid request token type.",
         [17] = "Application with client_id %1 not found.",
         [18] = "Parameter key is invalid.",
         [19] = "Scope %1 is not allowed for the application.",
         [20] = "Invalid access code.",
         [21] = "Invalid refresh token.",
         [22] = "Invalid client credentials.",
         [23] = "Two-factor authentication is not available.",
         [24] = "Scope is missing or invalid.",
         [48] = "Only POST requests are accepted.",
         [60] = "Invalid %1.",
         [116] = "Invalid client secret.",
         [292] = "Invalid grant type.",
      };

      public static string getDescription( IGxContext context, short key ) => domain.TryGetValue( key, out string description ) ? description : "";

      /* What a procedure does when it finds an error: one ErrorSDT, its message filled with the parameter. */
      public static void addError( IGxContext context, GXBaseCollection<SdtErrorSDT> errors, short code, string parameter )
      {
         SdtErrorSDT error = new SdtErrorSDT( context );
         error.gxTpr_Code = code;
         error.gxTpr_Message = StringUtil.Format( getDescription( context, code ), parameter );
         // Errors are appended rather than replacing the list, but each procedure calling this
         // adds at most one error per call.
         errors.Add( error, 0 );
      }
   }
}
