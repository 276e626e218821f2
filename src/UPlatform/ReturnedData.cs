using System.Net;
using System.Collections.Generic;

namespace UPlatform
{
   /// <summary>
   /// Common status and error list for all service replies; errors starts empty so Count can always
   /// be read.
   /// </summary>
   public abstract class ReturnedData
   {
      public HttpStatusCode StatusCode;
      public bool IsSuccessStatusCode;
      public List<int> errors = new List<int> ();

		protected ReturnedData ()
      {
      }

      /// <summary>
      /// Determines whether this instance has errors.
      /// </summary>
      /// <returns><c>true</c> if this instance has errors; otherwise, <c>false</c>.</returns>
      public bool HasErrors ()
      {
         // Success requires both a success status and an empty error list.
         return !(IsSuccessStatusCode && errors.Count.Equals (0));
      }
   }
}
