namespace GooglePlayGames.BasicApi
{
    // The encrypter to be used in local storage of saved game segments.
    // Encrypts when called with true, and decrypts when called with false.
    public delegate byte[] BufferEncrypter(bool encrypt, byte[] data);

    // A receiver to events coming from load and save.
    public interface OnStateLoadedListener
    {
        // Called when load has completed.
        // success will contain a value indicating whether the operation was successful.
        void OnStateLoaded(bool success, int slot, byte[] data);

        // Called when data has conflicts. Sould return the data to be loaded on next call.
        byte[] OnStateConflict(int slot, byte[] localData, byte[] serverData);

        // Called when save has completed.
        // success will contain a value indicating whether the operation was successful.
        void OnStateSaved(bool success, int slot);
    }
}
