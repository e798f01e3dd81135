/*
 * Holds the VK identifiers of an object being ordered. SetTask reads owner_id, item_id, user_id
 * and user_domen from it to build its request.
 */
namespace LikeMe
{
    public class VKObject
    {
        public string type { get; set; }
        public string owner_id { get; set; }
        public string item_id { get; set; }
        public string user_id { get; set; }
        public string user_domen { get; set; }
        public VKObject(string type_, string owner_id_, string item_id_, string user_id_, string user_domen_)
        {
            type = type_;
            owner_id = owner_id_;
            item_id = item_id_;
            user_id = user_id_;
            user_domen = user_domen_;
        }
    }
}
