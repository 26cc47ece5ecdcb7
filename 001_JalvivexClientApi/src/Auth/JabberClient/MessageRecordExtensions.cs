/*
 * Converts between MessageRecord and its storage entity field by field, including IsRead. Mapping
 * a record to an entity and back therefore yields a record with the same field values, read state
 * included.
 */
namespace Jalvivex.ClientApi.Auth.JabberClient
{
    public static class MessageRecordExtensions
    {
        public static MessageRecordEntity ToEntity(this MessageRecord domain)
        {
            return new MessageRecordEntity()
            {
                Body = domain.Body,
                Recepient = domain.Recipient,
                Sender = domain.Sender,
                Time = domain.Time,
                IsRead = domain.IsRead
            };
        }

        public static MessageRecord ToDomain(this MessageRecordEntity entity)
        {
            return new MessageRecord(entity.Sender, entity.Body, entity.Time, entity.Recepient, entity.IsRead);
        }
    }
}
