/*
 * Multiple-choice question item read from a database snapshot. IsValidItemData checks the shape,
 * and the constructor copies the question text, correct_answer and exactly three answers into a
 * list.
 */
using System.Collections.Generic;

namespace WvrSceneItems
{
    public class Question : WvrSceneItem
    {
        public string question;
        public long correctAnswer;
        public List<string> answers;

        /// <summary>
        /// Reads children by path, so possible_answers/0 to /2 become answers[0] to answers[2] in
        /// that order; correctAnswer is kept as the stored long.
        /// </summary>
        public Question(Firebase.Database.DataSnapshot data)
        {
            this.type = "question";
            this.isAssociatedToPlaceholder = true;
            this.placeholderId = (long)data.Child("placeholder_id").Value;
            this.question = data.Child("question").Value as string;
            this.correctAnswer = (long)data.Child("correct_answer").Value;
            this.answers = new List<string>();
            this.answers.Add(data.Child("possible_answers/0").Value as string);
            this.answers.Add(data.Child("possible_answers/1").Value as string);
            this.answers.Add(data.Child("possible_answers/2").Value as string);
        }

        /// <summary>
        /// Returns false at the first failing rule, checking question, correct_answer,
        /// possible_answers and placeholder_id in that order.
        /// </summary>
        public static bool IsValidItemData(Firebase.Database.DataSnapshot data)
        {
            // A null or absent snapshot fails before any child is read.
            if (data == null || !data.Exists) return false;

            // Check question content for type or emptiness
            if (!data.HasChild("question") ||
                        data.Child("question").HasChildren ||
                        data.Child("question").Value.GetType() != typeof(string) ||
                        (data.Child("question").Value as string == string.Empty)) return false;

            // Check correct_answer property for integer type
            if (!data.HasChild("correct_answer") ||
                        data.Child("correct_answer").HasChildren ||
                        data.Child("correct_answer").Value.GetType() != typeof(long)) return false;

            // Check possible_answers array for the right length of 3 and valid string types for each of the values
            if (!data.HasChild("possible_answers") ||
                        !data.Child("possible_answers").HasChildren ||
                        data.Child("possible_answers").ChildrenCount != 3 ||
                        data.Child("possible_answers/0").Value.GetType() != typeof(string) ||
                        data.Child("possible_answers/1").Value.GetType() != typeof(string) ||
                        data.Child("possible_answers/2").Value.GetType() != typeof(string)) return false;

            // Make sure the snapshot includes placeholder identifier
            if (!data.HasChild("placeholder_id") ||
                        data.Child("placeholder_id").HasChildren ||
                        (long)data.Child("placeholder_id").Value == 0) return false;

            // Reaching here means question is non-empty text, correct_answer is a long of any
            // value, possible_answers has exactly three text entries and placeholder_id is not
            // zero.
            return true;
        }
    }
}
