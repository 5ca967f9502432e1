namespace AssetBundles
{
    /// <summary>
    /// Work에 대한 상태.
    /// </summary>
    public enum DownloadState
    {
        INIT,        // 작업전 초기상태.
        PROCESSING,   // 파일을 체크를 하고 다운로드를 시작했으나 아직 존재확인만 한 상태.
        COMPLETE,    // 다운로드 후 Local Cache File 작성을 성공.
        ERROR,
        /// <summary>
        /// DOWNLOADING is declared after COMPLETE and ERROR, so the numeric order does not follow
        /// the processing sequence.
        /// </summary>
        DOWNLOADING,  // 다운로드를 시작했으나 캐시파일이나 실제 데이타 로딩은 되지 않음.
        STORAGE_ERROR,
    }
}
