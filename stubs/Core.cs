// Stand-in for the core add-on menu, which cannot be had here: the page list, notices, styles and scene lookup.
using System; using System.Collections.Generic; using UnityEngine;

namespace Nightmare.REPO.Core
{
    public static class CoreApi
    {
        public static string Language { get; set; } = "en";
        /// <summary>The menu's pages in registration order.</summary>
        public static List<AddonDefinition> Pages { get; } = new();
        public static AddonHandle Register(AddonDefinition definition) { Pages.Add(definition); return new(definition); }
    }
    public sealed class AddonDefinition
    {
        public AddonDefinition(string id, string name, string version, string description, Action<AddonUi> draw, int order) { NameProvider = () => name; DescriptionProvider = () => description; Draw = draw; }
        public Func<string> NameProvider { get; set; }
        public Func<string> DescriptionProvider { get; set; }
        public Action<AddonUi> Draw { get; }
        /// <summary>The latest notice, for the menu to show.</summary>
        public string Notice { get; internal set; }
    }
    public sealed class AddonHandle : IDisposable
    {
        private readonly AddonDefinition definition;
        internal AddonHandle(AddonDefinition definition) => this.definition = definition;
        public void Notify(string text, float seconds) => definition.Notice = text;
        public void Dispose() => CoreApi.Pages.Remove(definition);
    }
    public sealed class AddonUi { public readonly GUIStyle Title = new(), Notice = new(), Small = new(), Body = new(), Button = new(); }
    public static class CoreSceneObjects<T> where T : Component { public static IEnumerable<T> Get() => UnityEngine.Object.FindObjectsOfType<T>(); }
}
