namespace DRAVANOR.SerialIf
{
    /// <summary>
    /// Extensions for the <see cref="SerialIfOpenState" />.
    /// </summary>
    public static class SerialIfOpenStateExtensions
    {

        /// <summary>
        /// Returns true if <paramref name="state" /> is <see cref="SerialIfOpenState.Open" />.
        /// </summary>
        /// <param name="state">The state to check.</param>
        /// <returns>True if <paramref name="state" /> is <see cref="SerialIfOpenState.Open" />.</returns>
        public static bool IsOpen(this SerialIfOpenState state) =>
            state == SerialIfOpenState.Open;

        /// <summary>
        /// Returns true if <paramref name="state" /> is not <see cref="SerialIfOpenState.Open" />.
        /// </summary>
        /// <param name="state">The state to check.</param>
        /// <returns>True if <paramref name="state" /> is not <see cref="SerialIfOpenState.Open" />.</returns>
        public static bool IsClosed(this SerialIfOpenState state) =>
            state != SerialIfOpenState.Open;

        /// <summary>
        /// Returns true if <paramref name="state" /> is <see cref="SerialIfOpenState.AuthReq" />.
        /// </summary>
        /// <param name="state">The state to check.</param>
        /// <returns>True if <paramref name="state" /> is <see cref="SerialIfOpenState.AuthReq" />.</returns>
        public static bool AuthRequired(this SerialIfOpenState state) =>
            state == SerialIfOpenState.AuthReq;
    }
}
