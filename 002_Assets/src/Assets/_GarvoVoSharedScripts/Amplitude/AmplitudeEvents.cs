namespace Assets._GarvoVoSharedScripts.Amplitude.Events
{
    /// <summary>A game starts.</summary>
    public class Match_Start : AmplitudeEvent
    {
        public Match_Start(params string[] values) : base(values)
        {
        }
    }

    /// <summary>A game ends or is left.</summary>
    public class Match_Stop : AmplitudeEvent
    {
        public Match_Stop(params string[] values) : base(values)
        {
        }
    }

    /// <summary>A tutorial step is reached or the tutorial is quit.</summary>
    public class Tutorial_Step : AmplitudeEvent
    {
        public Tutorial_Step(params string[] values) : base(values)
        {
        }
    }

    /// <summary>The bug report screen is shown.</summary>
    public class Customer_Support_Displayed : AmplitudeEvent
    {
        public Customer_Support_Displayed(params string[] values) : base(values)
        {
        }
    }
}
