/*
 * Exception type for document errors, carrying a message and optionally an inner cause.
 */
using System;

internal class PdfDocumentException : ContentExtractionException {
	public PdfDocumentException(string message) : base(message) {
	}
	public PdfDocumentException(string message, Exception innerException) : base(message, innerException) {
	}
}
