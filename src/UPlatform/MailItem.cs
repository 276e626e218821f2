/*
 * One mailbox entry as parsed from JSON; its field names follow the response.
 */
using CatCafe.Events;

namespace UPlatform
{
   public class MailItem
   {
      public int created_on;
      public int id;
      public string sender;

      public MailBody data;
   }
}
