/*
 * Wraps a Component for the error report, turning its image path and its reference image path into
 * file: URIs.
 */
namespace Visio
{
    class ReportComponentErrorsDataObject : Component
    {


        private string referenceImageUri;
        public string ReferenceImageUri{ get => referenceImageUri; set => referenceImageUri = value; }

        public ReportComponentErrorsDataObject(Component c, string refImageUri) : base(c)
        {
            ImageUri = "file:" + ImageUri;

            // An empty reference path still becomes "file:".
            referenceImageUri = "file:" + refImageUri;

        }
    }

}
