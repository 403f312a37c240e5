/*
 * Registers this object as a content pack provider and fills one static ContentPack from lists
 * kept on other classes. Initialize has to run before the content manager collects providers.
 * Loading copies each list into the pack, and generation then copies that pack into the output the
 * content manager supplies.
 */
using RoR2.ContentManagement;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Lemurian
{
    public class ContentPacks : IContentPackProvider
    {
        public string identifier => "Zalriza.ZalrizaContent";

        internal static ContentPack contentPack = new ContentPack();

        internal void Initialize()
        {
            ContentManager.collectContentPackProviders += ContentManager_collectContentPackProviders;
        }


        private void ContentManager_collectContentPackProviders(ContentManager.AddContentPackProviderDelegate addContentPackProvider)
        {
            addContentPackProvider(this);
        }

        public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args)
        {
            // Each list is turned into an array at load time, so entries added to these lists
            // afterwards do not reach the pack.
            contentPack.buffDefs.Add(Buffs.buffDefs.ToArray());
            contentPack.entityStateTypes.Add(Loader.entityStates.ToArray());
            contentPack.skillDefs.Add(Loader.skillDefs.ToArray());
            contentPack.skillFamilies.Add(Loader.skillFamilies.ToArray());
            contentPack.survivorDefs.Add(Loader.survivorDefs.ToArray());
            contentPack.bodyPrefabs.Add(Loader.bodyPrefabs.ToArray());
            contentPack.masterPrefabs.Add(Loader.masterPrefabs.ToArray());
            contentPack.projectilePrefabs.Add(Loader.projectilePrefabs.ToArray());
            contentPack.effectDefs.Add(Loader.effectPrefabs.ToArray());

            // All the work above runs synchronously, so progress is reported as complete in one
            // step.
            args.ReportProgress(1f);
            yield break;
        }

        public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args)
        {
            // The output receives a copy of the shared static pack.
            ContentPack.Copy(contentPack, args.output);
            yield break;
        }

        public IEnumerator FinalizeAsync(FinalizeAsyncArgs args)
        {
            args.ReportProgress(1f);
            yield break;
        }
    }
}
