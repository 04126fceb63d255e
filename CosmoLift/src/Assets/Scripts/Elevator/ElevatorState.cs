namespace CosmoLift.Elevator
{
    /// <summary>
    /// Stages of one elevator trip.
    /// </summary>
    public enum ElevatorState
    {
        WaitingForVisitor,
        AwaitingFloorSelection,
        ClosingDoors,
        Moving,
        OpeningDoors
    }
}
