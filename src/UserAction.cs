/*
 * Plain data holder for one execution record of a task, filled from a JSON action in
 * GarvevelAPI.GetActions and shown in TaskDetails.
 */
namespace LikeMe
{
    class UserAction
    {
        public string id { get; set; }
        public string timestamp { get; set; }
        public string executor { get; set; }
        public string state { get; set; }
        public string uid { get; set; }

        public UserAction() { }
        public UserAction(string id_, string timestamp_, string executor_, string state_, string uid_)
        {
            id = id_;
            timestamp = timestamp_;
            executor = executor_;
            state = state_;
            uid = uid_;
        }
    }
}
