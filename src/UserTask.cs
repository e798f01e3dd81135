/*
 * Plain data holder for a task, with every value kept as a string. GetAllTask fills only the first
 * four fields, while GetMyTasks fills all of them.
 */
namespace LikeMe
{
    class UserTask
    {
        public string id { get; set; }
        public string type { get; set; }
        public string type2 { get; set; }
        public string url { get; set; }
        public string quantity { get; set; }
        public string executed { get; set; }
        public string state { get; set; }
        public string timestamp { get; set; }
        public UserTask() { }
        /// <summary>
        /// executed is optional and defaults to null, as when GetAllTask passes only the
        /// identifying fields.
        /// </summary>
        public UserTask(string id_, string type_, string type2_, string url_, string quantity_, string state_, string timestamp_, string executed_ = null)
        {
            id = id_;
            type = type_;
            type2 = type2_;
            url = url_;
            quantity = quantity_;
            state = state_;
            timestamp = timestamp_;
            executed = executed_;
        }
    }
}
