namespace CosmoLift
{
    /// <summary>
    /// Describes the final request state after the junior selects a floor.
    /// </summary>
    public readonly struct RequestResult
    {
        public int SelectedFloor { get; }
        public int TargetFloor { get; }
        /// <summary>
        /// VisitorPrototypeController fills this from the session, which compares SelectedFloor
        /// with TargetFloor.
        /// </summary>
        public bool IsCorrect { get; }

        public RequestResult(
            int selectedFloor,
            int targetFloor,
            bool isCorrect)
        {
            SelectedFloor = selectedFloor;
            TargetFloor = targetFloor;
            IsCorrect = isCorrect;
        }
    }
}
