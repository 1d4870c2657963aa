/*
 * Contract for building an attachment of a given kind and name for a skin.
 */
using System;
using Spine;

namespace Spine {
	public interface AttachmentLoader {
		Attachment NewAttachment (Skin skin, AttachmentType type, String name);
	}

	public enum AttachmentType {
		region, regionsequence, boundingbox
	}
}
