// BrowserTimeProvider's module: the browser's IANA time zone and its current UTC offset in minutes.
export function getBrowserTimeZone() {
    return {
        ianaId: Intl.DateTimeFormat().resolvedOptions().timeZone || null,
        offsetMinutes: -new Date().getTimezoneOffset(),
    };
}
