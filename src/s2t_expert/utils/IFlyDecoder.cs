/*
 * Assembles a running transcript from Text results indexed by sn. decode stores each result at
 * texts[sn], but a result whose pgs is "rpl" first marks slots rg[0] through rg[1] as deleted.
 * toString then joins the non-null, non-deleted slots in sn order. The array starts at 10 slots
 * and doubles when an sn reaches its length; discard empties every slot but keeps the size.
 */
using s2t_expert.model;
using System;
using System.Linq;
using System.Text;

namespace s2t_expert.utils
{
    class IFlyDecoder
    {
        Text[] texts;
        int defc = 10;

        public IFlyDecoder()
        {
            texts = new Text[defc];
        }

        public void decode(Text text)
        {
            // resize doubles once per call. Example: with 10 slots, sn 12 grows the array to 20.
            if (text.sn >= defc)
            {
                resize();
            }

            if ("rpl".Equals(text.pgs))
            {
                // Both ends of rg are inclusive, and those slots must already hold results.
                // Example: rg [2,4] hides sn 2, 3 and 4 before this result fills its own slot.
                for (int i = text.rg[0]; i <= text.rg[1]; i++)
                {
                    texts[i].deleted = true;
                }
            }
            texts[text.sn] = text;
        }

        public string toString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Text text in texts)
            {
                if (text != null && !text.deleted)
                {
                    sb.Append(text.text);
                }
            }
            return sb.ToString();
        }

        public void resize()
        {
            int oc = defc;
            // The left shift doubles the capacity, and the old slots are copied to the same
            // indexes.
            defc <<= 1;
            Text[] ntexts = texts;
            texts = new Text[defc];
            for (int i = 0; i < oc; i++)
            {
                texts[i] = ntexts[i];
            }
        }

        public void discard()
        {
            for (int i = 0; i < texts.Length; i++)
            {
                texts[i] = null;
            }
        }
    }
}
