/*
 * Holds two data-only classes with no methods. CcAction groups one action's text, scoring numbers,
 * try counters, optional video and answer list with flags. HtmlState groups counters and codes
 * under lower-case property names. Every member is a public auto-property, so a new instance has
 * null strings, lists and media, zero integers and false flags until something assigns them.
 */
using System;
using System.Collections.Generic;

namespace RentaTia
{
    public class CcAction
    {
        public string Type { get; set; }
        public int Order { get; set; }
        public int Id { get; set; }
        public int LocationId { get; set; }
        public int Applicable { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public int Points { get; set; }
        public int WrongPoints { get; set; }
        public int HintPoints { get; set; }
        public int NrTries { get; set; }
        public int NrTriesUsed { get; set; }
        public CcMedia Video { get; set; }
        public int VideoDuration { get; set; }
        /// <summary>
        /// A new instance holds null here, not an empty list, so code that iterates Answers must
        /// check for null first.
        /// </summary>
        public List<CcAnswer> Answers { get; set; }
        public bool EnhancePhoto { get; set; }
        public bool IsHtml { get; set; }
        public int AnswerEvalType { get; set; }
        public int ShowType { get; set; }
        public int AnswerId { get; set; }
        public string AnswerGiven { get; set; }
        public bool Finished { get; set; }
        public int NrRetries { get; set; }
        public bool Sent { get; set; }
        public bool DataSent { get; set; }
    }
    /// <summary>
    /// Property names here are lower-case, unlike CcAction, and any tool that matches members by
    /// name sees them exactly as spelled.
    /// </summary>
    public class HtmlState
    {
        public int nrWrong { get; set; }
        public bool solved { get; set; }
        public int hintsBought { get; set; }
        public int score { get; set; }
        public bool finished { get; set; }
        public string correctCode { get; set;}
        public string codeGiven { get; set; }
        public bool initialized { get; set; }
    }
}
