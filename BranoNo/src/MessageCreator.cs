/*
 * Builds short user messages by joining a caller-supplied name with localized resource strings,
 * separated by single spaces. success chooses the positive or negative wording.
 */
using System;
using System.Text;

namespace BranoNo
{
    public static class MessageCreator
    {
        /// <summary>
        /// fieldName must not be null because ToLower is called on it. The result reads prefix,
        /// lowercased name, then postfix.
        /// </summary>
        public static string FieldIsRequired(string fieldName, Android.Content.Context context)
        {
            return context.GetString(Resource.String.BranoNoMessageFieldIsRequiered) + " " + fieldName.ToLower() + " " + context.GetString(Resource.String.BranoNoMessageFieldIsRequieredPostfix);
        }

        public static string ObjectIsCreated(string objectName, Android.Content.Context context, bool success = true)
        {
            if (success)
                return objectName + " " + context.GetString(Resource.String.BranoNoTasksMessageObjectCreated);
            else
                return objectName + " " + context.GetString(Resource.String.BranoNoTasksMessageObjectNotCreated);
        }

        /// <summary>
        /// Casing differs by outcome: on success the field name is lowercased after the resource
        /// text. On failure the name keeps its case and comes first, and the resource text is
        /// lowercased instead.
        /// </summary>
        public static string Save(string fieldName, Android.Content.Context context, bool success = true)
        {
            if (success)
                return context.GetString(Resource.String.BranoNoTasksMessageaboutsaving) + " " + fieldName.ToLower();
            else
                return fieldName + " " + context.GetString(Resource.String.BranoNoTasksMessageaboutNosaving).ToLower();
        }
    }
}
