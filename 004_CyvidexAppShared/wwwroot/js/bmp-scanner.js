// Browser side of the medication-plan (BMP) scan dialogs: camera scan of the plan's Data Matrix code and image upload.
let stream = null;
let stopped = false;

export function isCameraSupported() {
    return !!(navigator.mediaDevices && navigator.mediaDevices.getUserMedia) && 'BarcodeDetector' in window;
}

export async function startScan(videoId) {
    stopped = false;
    const video = document.getElementById(videoId);
    stream = await navigator.mediaDevices.getUserMedia({ video: { facingMode: 'environment' } });
    video.srcObject = stream;
    await video.play();
    const detector = new BarcodeDetector({ formats: ['data_matrix', 'qr_code'] });
    while (!stopped) {
        const codes = await detector.detect(video);
        if (codes.length > 0) {
            stopScan();
            return { format: codes[0].format, text: codes[0].rawValue };
        }
        await new Promise(resolve => setTimeout(resolve, 200));
    }
    return null;
}

export function stopScan() {
    stopped = true;
    if (stream) stream.getTracks().forEach(t => t.stop());
    stream = null;
}

export async function uploadFile(inputId, url) {
    const input = document.getElementById(inputId);
    if (!input || !input.files || input.files.length === 0) return null;
    const form = new FormData();
    form.append('file', input.files[0]);
    const response = await fetch(url, { method: 'POST', body: form });
    if (!response.ok) throw new Error(await response.text() || response.statusText);
    return await response.json();
}
