namespace CM2Util
{
    public class VolumeSkin
    {
        // The settings of the steps that condition a triangulation
        public class PartitionSettings
        {
            public RemeshSettings RSet;
            public IntersectSettings ISet;
            public Messenger Msg;
        }
    }
}
