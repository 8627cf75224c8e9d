/*
 * A list of snippet wrappers that gives each added snippet a fresh identifier. It can also produce
 * a copy whose wrappers are new objects with the same Id, Label and Prose.
 */
using System; 
using System.Collections.Generic;

namespace Renrerio.ClassLibrary.SLDataStore
{
    public class TextSnippetsWrapper : List<TextSnippetWrapper>, ICloneable
    {
        public TextSnippetWrapper AddSnippet(TextSnippet item)
        {
            var nsw = new TextSnippetWrapper() 
                              { Label = item.Label, 
                                Prose = item.Prose };
            // The "N" format gives 32 hex digits with no hyphens.
            nsw.Id = Guid.NewGuid().ToString("N");
            Add(nsw);
            return nsw;
        }

        public object Clone()
        {
            var temp = new TextSnippetsWrapper();
            foreach(var sw in this)
            {
                var nsw = new TextSnippetWrapper();
                // Unlike AddSnippet, Clone keeps the existing Ids.
                nsw.Id = sw.Id;
                nsw.Prose = sw.Prose;
                nsw.Label = sw.Label;
                temp.Add(nsw);
            }
            return temp;
        }
    }

    public class TextSnippetWrapper : TextSnippet
    {
        public string Id { get; set; }
    }
}
