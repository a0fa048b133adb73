/*
 * Holds one dialogue node: its text, the conditions attached to it and the answer texts.
 * SelectAnswer stores the chosen index, and Answer hands it to the _answer query. Serialization
 * keeps the text, conditions and answers, but not the chosen index or the query.
 */
using FastSerialization;
using Refugees.EditorAttributes;
using Refugees.Data;
using Refugees.Common.Abstract;
using Refugees.Common.Types;

namespace Refugees.Dialogue
{
    public class DialogueGraph : IFSSerializable
    {
        public int answer;
        public IQuery<int> _answer;

        public DialogueGraph()
        {
        }

        [EditInEditor]
        [EditText]
        public LText Text { get; set; }

        [EditInEditor]
        public Conditions.Condition[] conditions { get; set; }

        [EditInEditor]
        public LText[] answers { get; set; }

        public void SelectAnswer(int a)
        {
            this.answer = a;
        }

        public void Answer()
        {
            // Without a query to receive it, the selected index is kept but not delivered.
            if (_answer != null)
                _answer.Return(this.answer);
        }

        public void OnSerialize(SMAP map)
        {
            map["text"] = this.Text;
            map["conditions"] = FS_Utility.ToFS_SerializationList(this.conditions);
            map["answers"] = FS_Utility.ToFS_SerializationList(this.answers);
        }

        public void OnDeserialize(SMAP map)
        {
            this.Text = FS_Utility.GetObjAs<LText>(map, "text");
            this.conditions = (Conditions.Condition[])FS_Utility.GetObjAs<FS_SerializationList<Conditions.Condition>>(map, "conditions");
            this.answers = (LText[])FS_Utility.GetObjAs<FS_SerializationList<LText>>(map, "answers");
        }
    }
}
