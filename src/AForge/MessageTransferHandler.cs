/*
 * Declares the handler signature for events that carry communication buffer data.
 */
namespace AForge
{
    public delegate void MessageTransferHandler(object sender, CommunicationBufferEventArgs eventArgs);
}
