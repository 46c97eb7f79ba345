/*
 * Builds the per-user folder paths for videos, extracted videos, study material and processed
 * study material by joining the PlatformStorage base paths with a user identifier, and keeps them
 * in instance fields. Each Rebuild method sets only its own pair of fields, so those paths stay
 * empty until it runs.
 */
namespace LantaVia.Storage
{
    internal class DbRebuilder
    {
        private string videoFolder = "";
        private string videoExtracted = "";
        private string studyMaterial = "";
        private string studyMaterialProcessed = "";
        public DbRebuilder(IDownloadIndexer downloadIndexer, Factory.DatabaseFactory dbFActory)
        {

        }
        public void RebuildVideoIndex(string userIdentifier)
        {
            videoFolder = Path.Combine(PlatformStorage.BASE_PATH,userIdentifier);
            videoExtracted = Path.Combine(PlatformStorage.BASE_EXTRACTED_PATH, userIdentifier);
        }

        public void RebuildStudyMaterialIndex(string userIdentifier) { 
            studyMaterial = Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PATH , userIdentifier);
            studyMaterialProcessed = Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PROCESSED_PATH, userIdentifier);
        }
    }
}
