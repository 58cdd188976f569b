// Browser side of the site builder canvas: the postMessage bridge between the editor and its preview iframe.
const EDITOR_SOURCE = 'x-editor';
const CANVAS_SOURCE = 'x-canvas';
const VERSION = 1;
const bridges = new Map();

window.cyvidexSentry = window.cyvidexSentry || {
    captureMessage(message, level, extra) {
        if (window.Sentry && window.Sentry.captureMessage) {
            window.Sentry.captureMessage(message, { level, extra });
        } else {
            console.warn('[' + level + '] ' + message, extra);
        }
    }
};

export function init(iframe, dotNet, websiteId, canvasOrigin) {
    if (!iframe) return false;
    destroy(iframe);
    const listener = event => {
        if (event.origin !== canvasOrigin || event.source !== iframe.contentWindow) return;
        const data = event.data;
        if (!data || data.source !== CANVAS_SOURCE) return;
        dotNet.invokeMethodAsync('OnCanvasMessage', data.type ?? null, data.websiteId ?? null, JSON.stringify(data.payload ?? {}));
    };
    window.addEventListener('message', listener);
    bridges.set(iframe, { listener, websiteId, canvasOrigin });
    return true;
}

export function send(iframe, type, payloadJson) {
    const bridge = bridges.get(iframe);
    if (!bridge || !iframe.contentWindow) return;
    iframe.contentWindow.postMessage(
        { source: EDITOR_SOURCE, v: VERSION, type, websiteId: bridge.websiteId, payload: JSON.parse(payloadJson) },
        bridge.canvasOrigin);
}

export function destroy(iframe) {
    const bridge = bridges.get(iframe);
    if (!bridge) return;
    window.removeEventListener('message', bridge.listener);
    bridges.delete(iframe);
}
