/*
 * Carries one pipeline progress report: the task ID, a state code and the latest output line. The
 * parameterless constructor leaves ID and state at zero and the text empty.
 */
using System;

namespace Pipeline
{
    public class pipelineParameter : System.EventArgs
    {
        private string Text = "";
        public string _Text
        {
            get { return Text; }
            set { Text = value; }
        }
        private int Id;
        public int _Id
        {
            get { return Id; }
            set { Id = value; }
        }
        private int State;
        public int _State
        {
            get { return State; }
            set { State = value; }
        }

        public pipelineParameter()
        {
        }
        public pipelineParameter(int id)
        {
            Id = id;
        }
    }
}
